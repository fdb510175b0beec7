namespace Belrivo.Web.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// An array holding the value alone.
        /// </summary>
        public static T[] ToSingleArray<T>(this T value)
        {
            return new[] { value };
        }
    }
}
