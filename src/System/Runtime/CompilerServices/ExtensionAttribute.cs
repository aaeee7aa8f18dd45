using System.Runtime.CompilerServices;

#if !NET35
namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Provides a way to attribute extension methods.
    /// </summary>
    public class ExtensionAttribute : Attribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExtensionAttribute"/> class.
        /// </summary>
        public ExtensionAttribute() { }
    }
}
#endif
