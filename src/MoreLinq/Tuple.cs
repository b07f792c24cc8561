namespace MoreLinq
{
    /// <summary>
    /// A single element tuple.
    /// </summary>
    /// <typeparam name="T1">Type of the first element.</typeparam>
    public class Tuple<T1>
    {
        /// <summary>
        /// Mutable one-element tuple; Item1 can be reassigned after construction.
        /// </summary>
        public Tuple(T1 item1)
        {
            Item1 = item1;
        }

        /// <summary>
        /// Item 1 of the tuple.
        /// </summary>
        public T1 Item1 { get; set; }
    }
}
