namespace ValvoRo.Utils
{
    /// <summary>
    /// Provide a unique id each time the NextID is accessed.
    /// </summary>
    public static class UniqueIDGenerator
    {
        /// <summary>
        /// Provides next unique ID;
        /// </summary>
        public static int NextID {get{return nextID++;}}


        /// <summary>
        /// The first value handed out is 1, and the increment is not atomic, so concurrent readers
        /// can receive the same ID.
        /// </summary>
        private static int nextID =1;
    }
}
