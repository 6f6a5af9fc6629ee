/*
 * Holds the outcome of a channel operation: the raw bytes returned, a status code and diagnostic
 * information, all set by whoever builds the response.
 */
namespace SOLRELIO.Network
{
	public class ChannelResponse : IChannelResponse
	{
		#region constructors
		public ChannelResponse ()
		{
		}
		#endregion

		#region private members
		private byte[] _Data;
		private Common.StatusCode _StatusCode;
		private Common.DiagnosticInfo _DiagnosticInfo;
		#endregion

		#region  public properties
		public byte[] Data 
		{
			get { return _Data; }
			set { _Data = value; }
		}
		public Common.StatusCode StatusCode 
		{
			get { return _StatusCode; }
			set { _StatusCode = value; }
		}
		public Common.DiagnosticInfo DiagnosticInfo 
		{
			get { return _DiagnosticInfo; }
			set { _DiagnosticInfo = value; }
		}
		#endregion

		

	}

}
