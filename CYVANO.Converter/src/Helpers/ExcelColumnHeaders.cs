/*
 * Holds a lazily built, fixed dictionary from zero-based column index to spreadsheet letters. The
 * ColIndexToColLetter getter runs Init on its first call and returns the same instance afterwards.
 * Every name is written out literally in Init, so the table reaches exactly as far as the entries
 * added there.
 */
using System.Collections.Generic;

namespace CYVANO.Converter.Helpers
{
  /// <summary>
  /// Maps a zero-based column index to its Excel letter name. It covers 0..94 (A..CQ), so 95
  /// columns. A higher index makes the indexer throw KeyNotFoundException.
  /// </summary>
  public static class ExcelColumnHeaders
  {
    #region Вычисление соответствия индексов буквам EXCEL
    /// <summary>
    /// The table is filled on the first read of ColIndexToColLetter.
    /// </summary>
    private static bool isInit = false;
    /// <summary>
    /// Null until the first read of ColIndexToColLetter.
    /// </summary>
    private static Dictionary<int, string> colIndexToColLetter;
    /// <summary>
    /// Callers get the live dictionary, not a copy, so any change they make to it is seen by every
    /// later lookup.
    /// </summary>
    public static Dictionary<int, string> ColIndexToColLetter 
    {
      get
      {
        // isInit is true after the first call, so Init and its 95 Add calls run only once.
        if (!isInit)
          Init();
        return colIndexToColLetter;
      }
    }

    /// <summary>
    /// Add throws ArgumentException on a repeated key, so each index must appear exactly once in
    /// the list below.
    /// </summary>
    private static void Init()
    {
      isInit = true;
      colIndexToColLetter = new Dictionary<int, string>();
      // Indices 0..25 are single letters. From 26 on, the name is letter[n / 26 - 1] + letter[n %
      // 26]. For example, 53 gives B + B = "BB" and 94 gives C + Q = "CQ".
      colIndexToColLetter.Add(0, "A");
      colIndexToColLetter.Add(1, "B");
      colIndexToColLetter.Add(2, "C");
      colIndexToColLetter.Add(3, "D");
      colIndexToColLetter.Add(4, "E");
      colIndexToColLetter.Add(5, "F");
      colIndexToColLetter.Add(6, "G");
      colIndexToColLetter.Add(7, "H");
      colIndexToColLetter.Add(8, "I");
      colIndexToColLetter.Add(9, "J");
      colIndexToColLetter.Add(10, "K");
      colIndexToColLetter.Add(11, "L");
      colIndexToColLetter.Add(12, "M");
      colIndexToColLetter.Add(13, "N");
      colIndexToColLetter.Add(14, "O");
      colIndexToColLetter.Add(15, "P");
      colIndexToColLetter.Add(16, "Q");
      colIndexToColLetter.Add(17, "R");
      colIndexToColLetter.Add(18, "S");
      colIndexToColLetter.Add(19, "T");
      colIndexToColLetter.Add(20, "U");
      colIndexToColLetter.Add(21, "V");
      colIndexToColLetter.Add(22, "W");
      colIndexToColLetter.Add(23, "X");
      colIndexToColLetter.Add(24, "Y");
      // 25 % 26 = 25 is the last single letter. The next index carries into a second letter.
      colIndexToColLetter.Add(25, "Z");
      // The two-letter range starts here, at 26 = "AA", because there is no zero digit.
      colIndexToColLetter.Add(26, "AA");
      colIndexToColLetter.Add(27, "AB");
      colIndexToColLetter.Add(28, "AC");
      colIndexToColLetter.Add(29, "AD");
      colIndexToColLetter.Add(30, "AE");
      colIndexToColLetter.Add(31, "AF");
      colIndexToColLetter.Add(32, "AG");
      colIndexToColLetter.Add(33, "AH");
      colIndexToColLetter.Add(34, "AI");
      colIndexToColLetter.Add(35, "AJ");
      colIndexToColLetter.Add(36, "AK");
      colIndexToColLetter.Add(37, "AL");
      colIndexToColLetter.Add(38, "AM");
      colIndexToColLetter.Add(39, "AN");
      colIndexToColLetter.Add(40, "AO");
      colIndexToColLetter.Add(41, "AP");
      colIndexToColLetter.Add(42, "AQ");
      colIndexToColLetter.Add(43, "AR");
      colIndexToColLetter.Add(44, "AS");
      colIndexToColLetter.Add(45, "AT");
      colIndexToColLetter.Add(46, "AU");
      colIndexToColLetter.Add(47, "AV");
      colIndexToColLetter.Add(48, "AW");
      colIndexToColLetter.Add(49, "AX");
      colIndexToColLetter.Add(50, "AY");
      // 51 / 26 - 1 = 0 gives A and 51 % 26 = 25 gives Z, so AZ closes the block of names
      // beginning with A.
      colIndexToColLetter.Add(51, "AZ");
      colIndexToColLetter.Add(52, "BA");
      colIndexToColLetter.Add(53, "BB");
      colIndexToColLetter.Add(54, "BC");
      colIndexToColLetter.Add(55, "BD");
      colIndexToColLetter.Add(56, "BE");
      colIndexToColLetter.Add(57, "BF");
      colIndexToColLetter.Add(58, "BG");
      colIndexToColLetter.Add(59, "BH");
      // 60 / 26 - 1 = 1 gives B and 60 % 26 = 8 gives I, so BI.
      colIndexToColLetter.Add(60, "BI");
      colIndexToColLetter.Add(61, "BJ");
      colIndexToColLetter.Add(62, "BK");
      colIndexToColLetter.Add(63, "BL");
      colIndexToColLetter.Add(64, "BM");
      colIndexToColLetter.Add(65, "BN");
      colIndexToColLetter.Add(66, "BO");
      colIndexToColLetter.Add(67, "BP");
      colIndexToColLetter.Add(68, "BQ");
      colIndexToColLetter.Add(69, "BR");
      colIndexToColLetter.Add(70, "BS");
      colIndexToColLetter.Add(71, "BT");
      colIndexToColLetter.Add(72, "BU");
      colIndexToColLetter.Add(73, "BV");
      colIndexToColLetter.Add(74, "BW");
      colIndexToColLetter.Add(75, "BX");
      colIndexToColLetter.Add(76, "BY");
      // 77 / 26 - 1 = 1 gives B and 77 % 26 = 25 gives Z, so BZ.
      colIndexToColLetter.Add(77, "BZ");
      // 78 / 26 - 1 = 2 gives C and 78 % 26 = 0 gives A. Of the block beginning with C, only
      // CA..CQ are present.
      colIndexToColLetter.Add(78, "CA");
      colIndexToColLetter.Add(79, "CB");
      colIndexToColLetter.Add(80, "CC");
      colIndexToColLetter.Add(81, "CD");
      colIndexToColLetter.Add(82, "CE");
      colIndexToColLetter.Add(83, "CF");
      colIndexToColLetter.Add(84, "CG");
      colIndexToColLetter.Add(85, "CH");
      colIndexToColLetter.Add(86, "CI");
      // 87 / 26 - 1 = 2 gives C and 87 % 26 = 9 gives J, so CJ.
      colIndexToColLetter.Add(87, "CJ");
      colIndexToColLetter.Add(88, "CK");
      colIndexToColLetter.Add(89, "CL");
      colIndexToColLetter.Add(90, "CM");
      colIndexToColLetter.Add(91, "CN");
      colIndexToColLetter.Add(92, "CO");
      colIndexToColLetter.Add(93, "CP");
      // Last entry. A sheet wider than 95 columns cannot be mapped.
      colIndexToColLetter.Add(94, "CQ");
    } 
    #endregion
  }  
}
