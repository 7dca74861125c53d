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
    }
}
