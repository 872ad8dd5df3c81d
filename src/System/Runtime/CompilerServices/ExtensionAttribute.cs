/*
 * Declares the attribute type that the C# compiler looks up by this exact name to mark extension
 * methods.
 */
namespace System.Runtime.CompilerServices
{
    public class ExtensionAttribute : Attribute
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ExtensionAttribute()
        {
        }
    }
}
