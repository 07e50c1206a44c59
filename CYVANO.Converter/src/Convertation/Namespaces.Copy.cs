using System.Xml.Linq;

namespace CYVANO.Converter.Convertation
{
    /// <summary>
    /// Представляет в виде статических полей Public, пространства имен для XML-представления классов FpML.
    /// </summary>
    /// <remarks>Класс нельзя унаследовать и создать экземпляр.</remarks>
    public abstract class Namespaces
    {
        /// <summary>
        /// Инициализирует нестатические поля класса.
        /// </summary>        
        protected Namespaces() { }

        /// <summary>
        /// Пространство имен, принятое в данной сборке, для XML-представления классов FpML.
        /// </summary>
        protected static XNamespace fpml = "http://www.fpml.org/FpML-5/recordkeeping";
        /// <summary>
        /// Extension, repository and schema-instance namespaces used alongside fpml when building
        /// documents.
        /// </summary>
        protected static XNamespace fpmlext = "http://www.fpml.org/FpML-5/ext";
        protected static XNamespace rtsrep = "http://www.fpml.ru/repository";
        protected static XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
    }
}
