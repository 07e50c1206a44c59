using System.Collections.Generic;
using ExcelLibrary.SpreadSheet;

namespace CYVANO.Converter.XmlTemplates
{
	public static class Helpers
	{
        /// <summary>
        /// Returns the first row whose cell in targetColumn has exactly targetValue as its string,
        /// or null when no row matches; rows without that cell are skipped through the
        /// null-conditional check.
        /// </summary>
        public static Row FindRowOnSheet(Worksheet wSheet, string targetValue, int targetColumn)
        {
            foreach (var row in wSheet.Cells.Rows)
            {
                var targetCell = row.Value.GetCell(targetColumn);

                if (targetCell?.StringValue == targetValue)
                    return row.Value;
            }
            return null;
        }

        /*
         * Коды централизованных обработчиков используется при передаче данных мезонину
         * В качестве инициатора реального обработчика нужно четко уметь определить конкретного реального обработчика
         * В шаблонах мы получаем код централизованного обработчика
         * Нужно из этого кода получить код реального обработчика без специфики разных контуров ПТК
         */
        static Dictionary<string, string> pseudonymToRealOwnerTemplateName = null;
        /// <summary>
        /// Fills the map only once, on first use; the null check is not locked, so two first calls
        /// on different threads could both build it.
        /// </summary>
        static void InitPseudonymToRealOwnerTemplateName()
        {
            if (pseudonymToRealOwnerTemplateName != null) return;

            pseudonymToRealOwnerTemplateName = new Dictionary<string, string>();
            pseudonymToRealOwnerTemplateName.Add("TEST1", "VALVABEX");
            pseudonymToRealOwnerTemplateName.Add("TEST2", "VALTATOR");
            pseudonymToRealOwnerTemplateName.Add("TEST3", "ELRAVEX");
        }

        /// <summary> Возвращает код реального обработчика </summary>
        public static string GetRealNameTemplateOwner(string pseudonymOwner)
        {
            // The map is filled lazily here, so this call must come before any lookup.
            InitPseudonymToRealOwnerTemplateName();
            var realOwner = "";
            // Unknown codes, including real owner codes, come back unchanged, so passing an owner
            // that is already real is harmless; a null code throws from TryGetValue.
            if (pseudonymToRealOwnerTemplateName.TryGetValue(pseudonymOwner, out realOwner))
                return realOwner;
            else
                // Если передан код не псевдонима, то значит это код производства, поэтому его же и возвращаем
                return pseudonymOwner;
        }

    }
}
