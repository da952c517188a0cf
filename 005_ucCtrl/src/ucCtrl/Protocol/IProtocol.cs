/*
 * The base protocol has a version, a title and numeric feature IDs. The handle adds decoding of
 * errors and events by ID from a BinaryReader, and async event handling that reports a bool.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

using SEE;

using ucCtrl.ucCtrl.Data;

namespace ucCtrl.ucCtrl.Protocol
{
    public interface IProtocol
    {
        VersionExt Version { get; }

        string Title { get; }

        IEnumerable<uint> Features { get; }
        bool HasFeature(uint featureID);
    }

    public interface IProtocolHandle : IProtocol
    {
        /// <exception cref="InvalidCastException"/>
        Error GetError(uint id, BinaryReader reader);

        /// <exception cref="InvalidCastException"/>
        Event GetEvent(uint id, BinaryReader reader);


        Task<bool> HandleEventAsync(Event ev);
    }
}
