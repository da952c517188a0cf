using System;
using System.Net;
using ZALLELOR.IO.Carrier;

namespace ZALLELOR.IO.Ethernet
{
    /// <summary>A member of the multicast group joined.</summary>
    public delegate void JoinEndPointEventHandler(IPEndPoint oEndPoint, Guid oTypeID, byte[] aPayload);
    /// <summary>A member answered a join: its address is in use.</summary>
    public delegate void UsedEndPointEventHandler(IPEndPoint oEndPoint, Guid oTypeID, byte[] aPayload);
    /// <summary>A member's sign of life.</summary>
    public delegate void PingEndPointEventHandler(IPEndPoint oEndPoint, Guid oTypeID, byte[] aPayload);
    /// <summary>A member left the group.</summary>
    public delegate void ExitEndPointEventHandler(IPEndPoint oEndPoint, Guid oTypeID, byte[] aPayload);

    /// <summary>A LAN carrier became known in the group.</summary>
    public delegate void JoinLanEventHandler(LanCarrier oLanCarrier, Guid oTypeID);
    /// <summary>A LAN carrier left the group.</summary>
    public delegate void ExitLanEventHandler(LanCarrier oLanCarrier);
}
