/*
 * Defines JSON-bound data for editing a template: the file name under "jsonName" and a description
 * under "templateName", which holds Russian and English text under "ru" and "en".
 */
using System;
using Newtonsoft.Json;

namespace CYVANO.Forms.Common
{
    public class EditTemplateFormData
    {
        [JsonProperty("jsonName")]
        public String JsonFileName { get; set; }

        [JsonProperty("templateName")]
        public LocalizedText Description {get;set;}

    }

    public class LocalizedText
    {
        [JsonProperty("ru")]
        public String Ru { get; set; }

        [JsonProperty("en")]
        public String En { get; set; }
    }
}
