// Stands in for the tag box TokenizedTextBox (assembly TokenTextbox), which is not to be had:
// a TextBox holding tokens separated by TokenDelimiter. Tags listed at ItemSourceUrl (a JSON
// array of strings, or of objects whose first string value is the tag) complete the token
// being typed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web.Script.Serialization;
using System.Windows.Controls;

namespace Xceed.Wpf.Toolkit
{
    public class TokenizedTextBox : TextBox
    {
        string itemSourceUrl;
        List<string> knownTags = new List<string>();
        bool completing;

        public string TokenDelimiter { get; set; } = ";";

        public string ItemSourceUrl
        {
            get { return itemSourceUrl; }
            set
            {
                itemSourceUrl = value;
                if (string.IsNullOrWhiteSpace(value)) return;
                var client = new WebClient { Encoding = System.Text.Encoding.UTF8 };
                client.DownloadStringCompleted += (s, e) =>
                {
                    // A failed download or unreadable list leaves completion off.
                    if (e.Error == null && !e.Cancelled)
                        try { knownTags = ReadTags(e.Result); } catch (Exception) { }
                    client.Dispose();
                };
                try { client.DownloadStringAsync(new Uri(value)); } catch (Exception) { client.Dispose(); }
            }
        }

        /// <summary>Replaces the tokens with those in a delimited string.</summary>
        public void SetTagsText(string tags)
        {
            var tokens = (tags ?? "").Split(new[] { TokenDelimiter }, StringSplitOptions.RemoveEmptyEntries)
                .Select(t => t.Trim()).Where(t => t.Length > 0);
            Text = string.Join(TokenDelimiter, tokens);
        }

        static List<string> ReadTags(string json)
        {
            var tags = new List<string>();
            foreach (object item in (IEnumerable)new JavaScriptSerializer().DeserializeObject(json))
            {
                string tag = item as string ?? (item as IDictionary<string, object>)?.Values.OfType<string>().FirstOrDefault();
                if (!string.IsNullOrWhiteSpace(tag)) tags.Add(tag.Trim());
            }
            return tags;
        }

        /// <summary>Typing at the end of the last token appends the rest of the first known tag it starts, selected.</summary>
        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            if (completing || CaretIndex != Text.Length || !e.Changes.Any(c => c.AddedLength > 0)) return;
            int last = Text.LastIndexOf(TokenDelimiter, StringComparison.Ordinal);
            int start = last < 0 ? 0 : last + TokenDelimiter.Length;
            string typed = Text.Substring(start).TrimStart();
            if (typed.Length == 0) return;
            string match = knownTags.FirstOrDefault(t => t.Length > typed.Length && t.StartsWith(typed, StringComparison.CurrentCultureIgnoreCase));
            if (match == null) return;
            completing = true;
            int caret = Text.Length;
            Text += match.Substring(typed.Length);
            Select(caret, Text.Length - caret);
            completing = false;
        }
    }
}
