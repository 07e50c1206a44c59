/*
 * Holds the page's interface strings in two languages. Each public method returns the _ru constant
 * when lang equals "ru" exactly, using an ordinal, case-sensitive comparison. Any other value,
 * including null or "RU", returns the _en constant. HtmlDescription reads these for the page
 * title, the search placeholder, the expand and collapse buttons and the developer section
 * heading.
 */
using System;

namespace CYVANO.Converter.GenFormat.Html
{
    public static class Constants
    {
        public static string GetUp(string lang)
        {
            if (lang == "ru") return Up_ru; else return Up_en;
        }

        private const string Up_ru = "Наверх";
        private const string Up_en = "Up";

        public static string CollapseAll(string lang)
        {
            if (lang == "ru") return CollapseAll_ru; else return CollapseAll_en;
        }
        private const string CollapseAll_en = "Collapse All";
        private const string CollapseAll_ru = "Свернуть Все";

        public static string ExpandAll(string lang)
        {
            if (lang == "ru") return ExpandAll_ru; else return ExpandAll_en;
        }
        private const string ExpandAll_en = "Expand All";
        private const string ExpandAll_ru = "Развернуть Все";

        public static string Search(string lang)
        {
            if (lang == "ru") return Search_ru; else return Search_en;
        }
        private const string Search_en = "Search";
        private const string Search_ru = "Поиск";

        public static string DevelopersInfo(string lang)
        {
            if (lang == "ru") return DevelopersInfo_ru; else return DevelopersInfo_en;
        }
        private const string DevelopersInfo_en = "The developers information:";
        private const string DevelopersInfo_ru = "Информация для разработчиков интеграции систем:";

        public static string TitleSecurity(string lang)
        {
            return (lang == "ru") ? TitleSecurity_ru : TitleSecurity_en ;
        }
        private const string TitleSecurity_en = "Структура и Правила определения значений полей электронной формы Договора купли-продажи ценных бумаг";
        private const string TitleSecurity_ru = "Структура и Правила определения значений полей электронной формы Договора купли-продажи ценных бумаг";

        /// <summary>
        /// HtmlDescription.Create uses this string as both the document title and the header line.
        /// </summary>
        public static string TitleRepository(string lang)
        {
            return (lang == "ru") ? TitleRepository_ru : TitleRepository_en;
        }
        private const string TitleRepository_en = "Структура и Правила определения значений полей формат сообщений Репозитария";
        private const string TitleRepository_ru = "Структура и Правила определения значений полей сообщений Репозитария";

    }
}
