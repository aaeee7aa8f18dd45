/*
 * Exception type derived from IOException, so IOException handlers also catch it.
 */
using System;
namespace ComponentAce.Compression.Libs.zlib
{
    public class ZStreamException : System.IO.IOException { public ZStreamException() { } public ZStreamException(System.String s) : base(s) { } }
}
