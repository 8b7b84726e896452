/*
 * Turns a short line of markup into display text and a list of tag objects. Initialize fills a
 * static map from tag names to MarkupTag subclasses. ProcessText then walks the input one
 * character at a time and hands anything inside angle brackets to a TagProcessor, which rebuilds
 * the raw tag text and creates the tag through CreateTag. Recognised tags go into the list, and
 * they are copied to the output only when Hide is false. Unrecognised bracketed text is copied
 * back as ordinary visible text.
 */
namespace Zenlevel.HOG.Markup
{
    using System;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// Handle text assignments.
    /// Transform XML type markup text into pure text
    /// and capture the tags to apply different visual 
    /// appeal.
    /// 
    /// Note, this is not intended to process an entire
    /// file, just succinct lines of text that don't take
    /// to long to process.
    /// </summary>
    /// 
    public static class MarkupTextProcessor
    {
        private static bool initialized;
        /// <summary>
        /// Names are matched case-sensitively. Each type needs a public parameterless constructor,
        /// since CreateTag builds it with Activator and casts it to MarkupTag.
        /// </summary>
        private static readonly Dictionary<string, Type> allTags = new Dictionary<string, Type>();

        /// <summary>
        /// Built-ins are written first and the caller's pairs after, so a pair that reuses a name
        /// such as "wait" replaces the built-in type. No entry is ever removed.
        /// </summary>
        public static void Initialize(params KeyValuePair<string, Type>[] tags)
        {
            allTags["b"] = typeof(UnityRichTextTag);
            allTags["i"] = typeof(UnityRichTextTag);
            allTags["quad"] = typeof(UnityRichTextTag);
            allTags["size"] = typeof(UnityRichTextTag);
            allTags["color"] = typeof(UnityRichTextTag);
            allTags["material"] = typeof(UnityRichTextTag);

            allTags[SpeedTag.NAME] = typeof(SpeedTag);
            allTags[WaitTag.NAME] = typeof(WaitTag);

            for (int i = 0; i < tags.Length; i++)
            {
                var item = tags[i];
                allTags[item.Key] = item.Value;
            }

            initialized = true;
        }

        /// <summary>
        /// At on each tag is the count of visible characters before it. visibleLenght leaves out
        /// the text of UnityRichTextTag tags even though that text stays in output. Example:
        /// "Hi&lt;wait=2&gt; &lt;b&gt;there&lt;/b&gt;" gives output "Hi &lt;b&gt;there&lt;/b&gt;",
        /// visible length 8, and tags wait at 2, b at 3 (Start) and b at 8 (End).
        /// </summary>
        public static void ProcessText(string input, out string output, out int visibleLenght, out List<MarkupTag> tags)
        {
            tags = new List<MarkupTag>();
            int visible = 0;


            var tagProcessor = new TagProcessor();
            var sb = new StringBuilder();
            for (var i = 0; i < input.Length; i++)
            {
                var c = input[i];

                if (c == '<') { tagProcessor.Open(); continue; }

                if (c == '>' && tagProcessor.State == TagProcessor.TagState.Open)
                {
                    var tag = tagProcessor.Close(visible);
                    // Close returns null for an unregistered name and leaves State Closed with
                    // IsValid false. The code then falls through to the Flush branch below, which
                    // emits the raw tag text, this '>' included, as visible text.
                    if (tag != null && tagProcessor.IsValid)
                    {
                        tags.Add(tag);
                        if (!tag.Hide)
                        {
                            // Rich-text tags are passed on for the renderer but take no visible
                            // width, while other shown tags count their full raw length.
                            if (!(tag is UnityRichTextTag))
                                visible += tag.Size;

                            sb.Append(tagProcessor.GetTag());
                        }

                        tagProcessor.Reset();
                        continue;
                    }
                }

                if (c == '=' && tagProcessor.State == TagProcessor.TagState.Open) { tagProcessor.AssignElement(c, visible); continue; }
                if (c == '/' && tagProcessor.State == TagProcessor.TagState.Open) { tagProcessor.AssignElement(c, visible); continue; }
                if (c == ' ' && tagProcessor.State == TagProcessor.TagState.Open) { tagProcessor.AssignElement(c, visible); continue; }

                if (tagProcessor.State == TagProcessor.TagState.Open) tagProcessor.AddElementLetter(c);
                else if (tagProcessor.State == TagProcessor.TagState.Closed && !tagProcessor.IsValid)
                {
                    var tagText = tagProcessor.Flush();
                    visible += tagText.Length;
                    sb.Append(tagText);
                }
                else
                {
                    visible++;
                    sb.Append(c);
                }
            }

            visibleLenght = visible;
            output = sb.ToString();
        }


        /// <summary>
        /// Holds the one tag being read: sbElement gathers the current word and sbTag the raw text
        /// so far. The first word names the tag and later words alternate key then value, so
        /// "&lt;speed=2 end=5/&gt;" calls ProcessElement("speed","2") and then
        /// ProcessElement("end","5").
        /// </summary>
        private class TagProcessor
        {
            public enum TagState
            {
                None,
                Open,
                Closed
            }


            private readonly StringBuilder sbElement = new StringBuilder();
            private readonly StringBuilder sbTag = new StringBuilder();

            private string lastElement;

            public TagProcessor()
            {
            }

            public bool IsValid { get; private set; }

            public TagState State { get; private set; }

            public MarkupTag Template { get; private set; }


            public string GetTag()
            {
                return sbTag.ToString();
            }

            /// <summary>
            /// A name followed by '=' is also kept as the pending key, so "&lt;wait=2&gt;" passes
            /// ("wait","2"); a name followed by a space is not kept. A word with no pending key
            /// becomes the key, and a word with one becomes its value. The separator is always
            /// appended so the raw text is kept.
            /// </summary>
            public void AssignElement(char letter, int at)
            {
                var current = RetrieveElement();
                if (current != null)
                {
                    if (Template == null)
                    {
                        Template = CreateTag(current, at);
                        if (letter == ' ')
                            current = null;
                    }
                    else if (lastElement != null && Template != null)
                    {
                        Template.ProcessElement(lastElement, current);
                        current = null;
                    }

                    lastElement = current;
                }

                sbTag.Append(letter);
            }

            public void AddElementLetter(char letter)
            {
                sbElement.Append(letter);
            }

            public void Open()
            {
                Reset();
                State = TagState.Open;
                sbTag.Append('<');
            }

            /// <summary>
            /// The '&gt;' flushes the last word first. A '/' right after '&lt;' marks an end tag, a
            /// '/' right before '&gt;' marks a self-closed tag, and anything else is a start tag.
            /// Size is the raw length, 8 for "&lt;wait=2&gt;". Processed runs after every
            /// ProcessElement call, so tags can fill in defaults there.
            /// </summary>
            public MarkupTag Close(int at)
            {
                AssignElement('>', at);

                State = TagState.Closed;
                if (Template == null) { IsValid = false; return null; }

                if (sbTag[1] == '/') Template.Closing = Closing.End;
                else if (sbTag[sbTag.Length - 2] == '/') Template.Closing = Closing.Empty;
                else Template.Closing = Closing.Start;

                Template.Size = sbTag.Length;
                Template.Processed();

                return Template;
            }

            public string Flush()
            {
                var finalString = sbTag.ToString();
                Reset();
                return finalString;
            }

            public void Reset()
            {
                IsValid = true;

                sbTag.Length = 0;
                sbElement.Length = 0;
                State = TagState.None;
                Template = null;
                lastElement = null;
            }

            private string RetrieveElement()
            {
                string element = null;
                if (sbElement.Length > 0)
                {
                    element = sbElement.ToString();
                    sbTag.Append(element);
                    sbElement.Length = 0;
                }

                return element;
            }
        }

        /// <summary>
        /// An unknown name gives null, which Close treats as an invalid tag. Name and At are set
        /// before any ProcessElement call.
        /// </summary>
        private static MarkupTag CreateTag(string name, int at)
        {
            Type tagType;
            allTags.TryGetValue(name, out tagType);
            if (tagType == null)
                return null;

            var value = (MarkupTag)Activator.CreateInstance(tagType);
            if (value == null)
                return null;

            value.Name = name;
            value.At = at;

            return value;
        }
    }
}
