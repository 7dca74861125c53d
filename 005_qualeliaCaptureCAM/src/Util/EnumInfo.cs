namespace qualelia.CaptureCAM.Util
{
    /// <summary>
    /// An enum value with its caption, as listed in combo boxes and trees (shown by its caption).
    /// </summary>
    public class EnumInfo<T>
    {
        protected string caption;

        public EnumInfo(T value)
        {
            Value = value;
            caption = value.ToString();
        }

        public T Value { get; private set; }

        public string Caption
        {
            get { return caption; }
        }

        public override string ToString()
        {
            return caption;
        }

        /// <summary>Infos of one value are one choice (the view models make new ones for a value that the lists hold).</summary>
        public override bool Equals(object obj)
        {
            EnumInfo<T> other = obj as EnumInfo<T>;
            return other != null && Equals(Value, other.Value);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }
    }
}
