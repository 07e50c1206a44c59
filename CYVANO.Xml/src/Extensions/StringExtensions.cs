using System;
using System.Xml.Linq;

namespace CYVANO.Xml.Extensions
{
	public static class StringExtensions
	{
		public static XName ToXName(this string stringForm)
		{
			const string separator = ":";

			// Only the first ':' splits the prefix from the name; anything after it stays in the
			// local name.
			if (stringForm.Contains(separator))
			{
				int sepPos = stringForm.IndexOf(separator);
				var prefix = stringForm.Substring(0, sepPos);
				var name = stringForm.Substring(sepPos + 1);
				return XmlToolkit.GetNamespaceForPrefix(prefix) + name;
			}

			// A name without a prefix always goes into the fpml namespace, never the empty
			// namespace.
			return XmlToolkit.fpml + stringForm;
		}
	}
}
