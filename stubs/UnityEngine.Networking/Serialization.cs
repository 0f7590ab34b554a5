// Stands in for UNET's NetworkWriter and NetworkReader: a real little-endian binary encoding that reads
// back what was written.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Values are written into a growing byte list at a write position and read from a fixed byte
    /// array whose read position only moves forward; any read past the end throws
    /// IndexOutOfRangeException. Both sides use one layout: fixed-size numbers little-endian,
    /// floats and doubles as their bit patterns through the overlapping fields of Bits, strings as
    /// a ushort byte count then UTF-8, and ids as packed integers. WriteValue and ReadValue choose
    /// the encoding by type for [SyncVar] fields, so a type added to one must be added to the other
    /// in the same form.
    /// </summary>
    [StructLayout(LayoutKind.Explicit)]
    struct Bits
    {
        [FieldOffset(0)] public float f;
        [FieldOffset(0)] public uint u;
        [FieldOffset(0)] public double d;
        [FieldOffset(0)] public ulong ul;
    }

    public class NetworkWriter
    {
        readonly List<byte> _buffer = new List<byte>();
        int _position;

        public NetworkWriter() { }

        void Put(byte b)
        {
            if (_position < _buffer.Count) _buffer[_position] = b; else _buffer.Add(b);
            _position++;
        }
        void PutLE(ulong v, int bytes) { for (int i = 0; i < bytes; i++) Put((byte)(v >> (8 * i))); }

        public void Write(byte value) { Put(value); }
        public void Write(sbyte value) { Put((byte)value); }
        public void Write(bool value) { Put(value ? (byte)1 : (byte)0); }
        /// <summary>
        /// A char takes two bytes here, while UNET writes and reads a char as a single byte.
        /// </summary>
        public void Write(char value) { PutLE(value, 2); }
        public void Write(short value) { PutLE((ushort)value, 2); }
        public void Write(ushort value) { PutLE(value, 2); }
        public void Write(int value) { PutLE((uint)value, 4); }
        public void Write(uint value) { PutLE(value, 4); }
        public void Write(long value) { PutLE((ulong)value, 8); }
        public void Write(ulong value) { PutLE(value, 8); }
        public void Write(float value) { PutLE(new Bits { f = value }.u, 4); }
        public void Write(double value) { PutLE(new Bits { d = value }.ul, 8); }

        /// <summary>A string is its UTF-8 byte count (ushort) followed by the bytes; null writes as "".</summary>
        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? "");
            if (bytes.Length > ushort.MaxValue) throw new IndexOutOfRangeException("NetworkWriter.Write(string) too long: " + bytes.Length);
            Write((ushort)bytes.Length);
            foreach (byte b in bytes) Put(b);
        }

        public void Write(Vector2 value) { Write(value.x); Write(value.y); }
        public void Write(Vector3 value) { Write(value.x); Write(value.y); Write(value.z); }
        public void Write(Vector4 value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
        public void Write(Quaternion value) { Write(value.x); Write(value.y); Write(value.z); Write(value.w); }
        public void Write(Color value) { Write(value.r); Write(value.g); Write(value.b); Write(value.a); }
        public void Write(Color32 value) { Put(value.r); Put(value.g); Put(value.b); Put(value.a); }
        public void Write(NetworkInstanceId value) { WritePackedUInt32(value.Value); }
        public void Write(NetworkHash128 value) { foreach (byte b in value.ToBytes()) Put(b); }

        /// <summary>A GameObject is sent as the netId of its NetworkIdentity (0 when it has none).</summary>
        public void Write(GameObject value)
        {
            NetworkIdentity id = value == null ? null : value.GetComponent<NetworkIdentity>();
            Write(id);
        }
        public void Write(NetworkIdentity value) { WritePackedUInt32(value == null || !value.netId.IsSpawnable ? 0u : value.netId.Value); }

        /// <summary>7 bits per byte, low bits first; the high bit says another byte follows.</summary>
        public void WritePackedUInt32(uint value) { WritePackedUInt64(value); }
        /// <summary>
        /// The value 300, for example, goes out as 0xAC then 0x02. UNET's own packed format is
        /// different: values up to 240 take one byte, and larger ones take a marker byte followed
        /// by the value. The bytes written here therefore match only this stub's reader, not real
        /// UNET.
        /// </summary>
        public void WritePackedUInt64(ulong value)
        {
            do
            {
                byte b = (byte)(value & 0x7F);
                value >>= 7;
                Put(value != 0 ? (byte)(b | 0x80) : b);
            } while (value != 0);
        }

        // Used by NetworkBehaviour.OnSerialize for [SyncVar] fields.
        internal void WriteValue(Type type, object value)
        {
            if (type.IsEnum) { Write(Convert.ToInt32(value)); return; }
            if (type == typeof(bool)) Write((bool)value);
            else if (type == typeof(byte)) Write((byte)value);
            else if (type == typeof(sbyte)) Write((sbyte)value);
            else if (type == typeof(char)) Write((char)value);
            else if (type == typeof(short)) Write((short)value);
            else if (type == typeof(ushort)) Write((ushort)value);
            else if (type == typeof(int)) Write((int)value);
            else if (type == typeof(uint)) Write((uint)value);
            else if (type == typeof(long)) Write((long)value);
            else if (type == typeof(ulong)) Write((ulong)value);
            else if (type == typeof(float)) Write((float)value);
            else if (type == typeof(double)) Write((double)value);
            else if (type == typeof(string)) Write((string)value);
            else if (type == typeof(Vector2)) Write((Vector2)value);
            else if (type == typeof(Vector3)) Write((Vector3)value);
            else if (type == typeof(Vector4)) Write((Vector4)value);
            else if (type == typeof(Quaternion)) Write((Quaternion)value);
            else if (type == typeof(Color)) Write((Color)value);
            else if (type == typeof(Color32)) Write((Color32)value);
            else if (type == typeof(NetworkInstanceId)) Write((NetworkInstanceId)value);
            else if (type == typeof(NetworkHash128)) Write((NetworkHash128)value);
            else if (type == typeof(GameObject)) Write((GameObject)value);
            else if (type == typeof(NetworkIdentity)) Write((NetworkIdentity)value);
            else throw new NotSupportedException("UNET cannot serialize a [SyncVar] of type " + type.FullName);
        }
    }

    public class NetworkReader
    {
        readonly byte[] _buffer;
        int _position;

        public NetworkReader() : this(new byte[0]) { }
        public NetworkReader(byte[] buffer) { _buffer = buffer ?? new byte[0]; }

        byte Take()
        {
            if (_position >= _buffer.Length) throw new IndexOutOfRangeException("NetworkReader: read past the end of " + _buffer.Length + " bytes");
            return _buffer[_position++];
        }
        ulong TakeLE(int bytes)
        {
            ulong v = 0;
            for (int i = 0; i < bytes; i++) v |= (ulong)Take() << (8 * i);
            return v;
        }

        public byte ReadByte() { return Take(); }
        public sbyte ReadSByte() { return (sbyte)Take(); }
        public bool ReadBoolean() { return Take() != 0; }
        public char ReadChar() { return (char)TakeLE(2); }
        public short ReadInt16() { return (short)TakeLE(2); }
        public ushort ReadUInt16() { return (ushort)TakeLE(2); }
        public int ReadInt32() { return (int)TakeLE(4); }
        public uint ReadUInt32() { return (uint)TakeLE(4); }
        public long ReadInt64() { return (long)TakeLE(8); }
        public ulong ReadUInt64() { return TakeLE(8); }
        public float ReadSingle() { return new Bits { u = (uint)TakeLE(4) }.f; }
        public double ReadDouble() { return new Bits { ul = TakeLE(8) }.d; }

        public string ReadString()
        {
            int count = ReadUInt16();
            return Encoding.UTF8.GetString(ReadBytes(count));
        }

        public byte[] ReadBytes(int count)
        {
            if (count < 0 || _position + count > _buffer.Length)
                throw new IndexOutOfRangeException("NetworkReader: ReadBytes(" + count + ") past the end of " + _buffer.Length + " bytes");
            var result = new byte[count];
            Array.Copy(_buffer, _position, result, 0, count);
            _position += count;
            return result;
        }

        public Vector2 ReadVector2() { return new Vector2(ReadSingle(), ReadSingle()); }
        public Vector3 ReadVector3() { return new Vector3(ReadSingle(), ReadSingle(), ReadSingle()); }
        public Vector4 ReadVector4() { return new Vector4(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
        public Quaternion ReadQuaternion() { return new Quaternion(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
        public Color ReadColor() { return new Color(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle()); }
        public Color32 ReadColor32() { return new Color32(Take(), Take(), Take(), Take()); }
        public NetworkInstanceId ReadNetworkId() { return new NetworkInstanceId(ReadPackedUInt32()); }
        public NetworkHash128 ReadNetworkHash128() { return NetworkHash128.FromBytes(ReadBytes(16)); }

        /// <summary>Finds the local object with the netId that was written (null when none is spawned here).</summary>
        public NetworkIdentity ReadNetworkIdentity()
        {
            NetworkInstanceId id = ReadNetworkId();
            if (id.IsEmpty()) return null;
            GameObject go = ClientScene.FindLocalObject(id) ?? NetworkServer.FindLocalObject(id);
            return go == null ? null : go.GetComponent<NetworkIdentity>();
        }
        public GameObject ReadGameObject()
        {
            NetworkIdentity id = ReadNetworkIdentity();
            return id == null ? null : id.gameObject;
        }

        public uint ReadPackedUInt32()
        {
            ulong v = ReadPackedUInt64();
            if (v > uint.MaxValue) throw new IndexOutOfRangeException("NetworkReader: packed value does not fit in 32 bits");
            return (uint)v;
        }
        public ulong ReadPackedUInt64()
        {
            ulong v = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = Take();
                v |= (ulong)(b & 0x7F) << shift;
                if ((b & 0x80) == 0) return v;
            }
        }

        internal object ReadValue(Type type)
        {
            if (type.IsEnum) return Enum.ToObject(type, ReadInt32());
            if (type == typeof(bool)) return ReadBoolean();
            if (type == typeof(byte)) return ReadByte();
            if (type == typeof(sbyte)) return ReadSByte();
            if (type == typeof(char)) return ReadChar();
            if (type == typeof(short)) return ReadInt16();
            if (type == typeof(ushort)) return ReadUInt16();
            if (type == typeof(int)) return ReadInt32();
            if (type == typeof(uint)) return ReadUInt32();
            if (type == typeof(long)) return ReadInt64();
            if (type == typeof(ulong)) return ReadUInt64();
            if (type == typeof(float)) return ReadSingle();
            if (type == typeof(double)) return ReadDouble();
            if (type == typeof(string)) return ReadString();
            if (type == typeof(Vector2)) return ReadVector2();
            if (type == typeof(Vector3)) return ReadVector3();
            if (type == typeof(Vector4)) return ReadVector4();
            if (type == typeof(Quaternion)) return ReadQuaternion();
            if (type == typeof(Color)) return ReadColor();
            if (type == typeof(Color32)) return ReadColor32();
            if (type == typeof(NetworkInstanceId)) return ReadNetworkId();
            if (type == typeof(NetworkHash128)) return ReadNetworkHash128();
            if (type == typeof(GameObject)) return ReadGameObject();
            if (type == typeof(NetworkIdentity)) return ReadNetworkIdentity();
            throw new NotSupportedException("UNET cannot deserialize a [SyncVar] of type " + type.FullName);
        }
    }
}

namespace UnityEngine.Networking.NetworkSystem
{
    // The game names this namespace in a using.
    public class EmptyMessage { }
}
