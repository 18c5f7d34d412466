namespace Gardalor.Util
{
	/// <summary>
	/// Parts of addrPoint.
	/// </summary>
    public enum AddrPointPart
    {
		/// <summary>
		/// Represents <see cref="string"/> IP in the form of optionally multiple dotted decimal and optionally a colon port number.
		/// </summary>
		IpAddress,
		/// <summary>
		/// Represents <see cref="int"/> port number in range from 0 to 65535.
		/// </summary>
        Port,
		/// <summary>
		/// Represents path to media data on the server (e.g. "port2045").
		/// </summary>
	    MediaPath,
        /// <summary>
        /// Represents special string to modify the url.
        /// </summary>
	    KeyOption
    }
}
