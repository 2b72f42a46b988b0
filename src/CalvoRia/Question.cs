/*
 * Describes one prompt to put to a user, in a shape meant for JSON exchange through
 * Newtonsoft.Json. It holds an id, the prompt text, a kind from QuestionTypeEnum, an abort flag,
 * and default values and item lists whose names tie them to the kinds. ItemString and ItemInt are
 * id and label pairs for pick lists.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace CalvoRia
{
    public class Question
    {
        public int Id { get; set; }
        /// <summary>
        /// StringEnumConverter writes Type as the member name, such as "YesNo", rather than its
        /// number, so renaming an enum member changes the JSON.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public QuestionTypeEnum Type { get; set; }
        public bool AbortIfCancel { get; set; }
        public string Text { get; set; }
        /// <summary>
        /// Starts at 2, so a Question built in code or read from JSON without this property still
        /// reports 2 decimals.
        /// </summary>
        public int AskDecimalDecimals { get; set; } = 2;
        
        public string AskStringDefaultText { get; set; }
        public bool AskStringUpperCase { get; set; }

        public decimal AskDecimalDefaultValue { get; set; }

        public DateTime AskDateTimeDefaultValue { get; set; }

        public string AskListStringsDefaultValue { get; set; }
        public string[] AskListStringsItemsSource { get; set; }

        public string AskListItemStringsDefaultValue { get; set; }
        public ItemString[] AskListItemStringsItemsSource { get; set; }


        public int AskListItemIntsDefaultValue { get; set; }
        public ItemInt[] AskListItemIntsItemsSource { get; set; }

        public class ItemString
        {
            /// <summary>
            /// A public parameterless constructor lets Newtonsoft.Json create items before it fills
            /// in their properties.
            /// </summary>
            public ItemString()
            {

            }

            public ItemString(string id, string lib)
            {
                this.Id = id;
                this.Lib = lib;
            }

            public string Id { get; set; }
            public string Lib { get; set; }
        }

        public class ItemInt
        {
            public ItemInt()
            {

            }

            public ItemInt(int id, string lib)
            {
                this.Id = id;
                this.Lib = lib;
            }

            public int Id { get; set; }
            public string Lib { get; set; }
        }

        public enum QuestionTypeEnum
        {
            YesNo,
            OkCancel,
            String,
            Decimal,
            Date,
            DateTime,
            ListStrings,
            ListItemStrings,
            ListItemInts
        }
    }
}
