using SOLRELIO.Common;

namespace SOLRELIO.Network
{
    /// <summary>
    /// IChannelResponse  this Interface defines a parameter for setting the 
    /// Channel response
    /// </summary>
    public interface IChannelResponse
    {
        byte[] Data { get; set; }
        StatusCode StatusCode { get; set; }
        DiagnosticInfo DiagnosticInfo { get; set; }
    }
}
