/*
 * NonReconcilable is listed first, so it is the default value.
 */
namespace CYVANO.Xml.Matching
{
    public enum ReconciliationType
    {
        NonReconcilable,
        Mandatory,
        Optional
    }
}
