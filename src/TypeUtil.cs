/*
 * Implements ITypeUtil over untyped sample objects; GetSendSW returns 0 for any sample, null
 * included, without reading it.
 */
using System;

namespace ElviLor.Enc.Net
{
    public class TypeUtil : ITypeUtil
    {
        public int GetSendSW(object sample)
        { return 0; }

        public void SetSendSW(int sendSW, object sample)
        { throw new NotImplementedException(); }

        public uint GetPacketCount(object sample)
        { throw new NotImplementedException(); }

        public int GetSendEquip(object sample)
        { throw new NotImplementedException(); }

        public void SetSendEquip(int sendEquip, object sample)
        { throw new NotImplementedException(); }

        public void SetReceiveEquip(ushort receiveEquip, object sample)
        { throw new NotImplementedException(); }

        public void SetCheckSum(object sample)
        { throw new NotImplementedException(); }

        public void SetTopicID(object sample)
        { throw new NotImplementedException(); }

        public void SetPacketSize(object sample)
        { throw new NotImplementedException(); }

        public void SetDateTime(object sample)
        { throw new NotImplementedException(); }

        public void SetStartCode(object sample)
        { throw new NotImplementedException(); }
    }
}
