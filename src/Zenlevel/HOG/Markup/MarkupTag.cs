namespace Zenlevel.HOG.Markup
{
    public abstract class MarkupTag
    {
        /// <summary>
        /// Called to parse the inside of the tag <> to assign the tag
        /// properly from text to value.  Must be overridden.
        /// </summary>
        /// <param name="name">The left portion of the name=value</param>
        /// <param name="value">The right portion of the name=value</param>
        internal abstract void ProcessElement(string name, string value);

        protected MarkupTag()
        {

        }

        /// <summary>
        /// Where in the text data stream this tag appears
        /// </summary>
        public int At { get; internal set; }

        /// <summary>
        /// How long, in raw characters, the tag is defined within the text.
        /// </summary>
        public int Size { get; internal set; }

        /// <summary>
        /// The left side of the name=value pair.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// Where on the tag where we left off.  The close tag being one of 3 defined
        /// options, old school HTML begin/end, XML <tag/>, or the simple text indentifier <tag>.
        /// </summary>
        public Closing Closing { get; internal set; }


        /// <summary>
        /// Can be overriden to give teh value of the tag.
        /// Will be returned as an object, so cast yourself.
        /// </summary>
        public virtual object Value { get { return null; } }

        /// <summary>
        /// In some cases, the tag represents a value that is not visible
        /// inside the markup text.  Such as a pause tag.  False means
        /// the tag is plain.  True means the tag is data only.
        /// </summary>
        public virtual bool Hide { get { return true; } }


        /// <summary>
        /// Ignore, its internal. Check External tags for good ideas.
        /// </summary>
        internal virtual void Processed()
        {

        }
    }
}
