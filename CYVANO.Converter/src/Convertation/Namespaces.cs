using System.Xml.Linq;

namespace CYVANO.Converter.Convertation
{
  /// <summary>
  /// Определение основных пространств имен
  /// </summary>
  public abstract class Namespaces
  {
    /// <summary>
    /// Holds only the shared XNamespace values. It is used as a base by classes that build FpML
    /// elements.
    /// </summary>
    protected Namespaces()
    {
    }

    /// <summary>
    /// FpMl разработан как структура, в которой содержимое разбивается на множество пространств имен.
    /// Основное пространство имен FpMl http://www.fpml.org/FpML-5/recordkeeping
    /// Пространство имен FpMLExt http://www.fpml.org/FpML-5/ext
    /// </summary>
    protected static XNamespace fpml = "http://www.fpml.org/FpML-5/recordkeeping";
    protected static XNamespace fpmlext = "http://www.fpml.org/FpML-5/ext";

    // Пространство имен CYVANO fpml
    protected static XNamespace rtsrep = "http://www.fpml.ru/repository";
    /// <summary>
    /// Standard XML Schema instance namespace.
    /// </summary>
    protected static XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
  }  
}
