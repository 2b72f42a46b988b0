/*
 * Message body content whose type is serialized by StringEnumConverter as its enum name, "text" or
 * "html", rather than a number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters; 

namespace ZenvaVia
{
    public class Body365
    {

        //Valeurs possibles : text, html
        [JsonConverter(typeof(StringEnumConverter))]
        public BodyContentTypeEnum contentType { get; set; }

        public string content { get; set; }

        public Body365()
        {
            contentType = BodyContentTypeEnum.text;
        }

        public enum BodyContentTypeEnum
        {
            text,
            html
        }
    }
}
