/*
 * Builds 128-bit identifiers held as two 64-bit halves. They come either fresh from the clock, the
 * process ID and a hardware address, or from 16 bytes or their dashed hex form. Generation spreads
 * its work over 512 lock slots chosen by the millisecond value. Each slot keeps its own last time,
 * sequence counter and compensator, so ids made in one slot stay distinct even when the clock
 * repeats or steps back. The string and byte forms are built on demand and cached, and the hash
 * code is fixed at construction. Byte arrays that are not 16 bytes long are kept as raw bytes and
 * compared by content.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Net;
using System.Net.NetworkInformation;
using IBM.Ws.Caching.Logging;

namespace IBM.Ws.Caching.Utils{
    internal class UUID
    {
        /** Uniqueness version 1 identifier. */
        private const ulong _OLD_VERSION_ID = 0x2000000000000000L;

        /// <summary>
        /// Version nibble that the clock-based constructor puts in the top four bits of _uuidHigh;
        /// isCurrentVersion tests for exactly this value.
        /// </summary>
        private const ulong _CURRENT_VERSION_ID = 0x4000000000000000L;

        /** Mask off the variant field. */
        private const ulong _VERSION_MASK = 0xf000000000000000L;

        private static readonly ClientLogger logger = ClientLogger.GetClientLogger("Client.Xio", "UUID");

        /// <summary>
        /// Sizes _LOCK and the three per-slot arrays below. Static field initializers run in
        /// textual order, so this value is already set when those arrays are created.
        /// </summary>
        private static uint numberOfLocks = 512;

        // object array for locks to UUID counting by PID and timestamp:
        private static object[] _LOCK;

        /// <summary>
        /// Per slot: the last millisecond value used, after any compensation. Once written, each
        /// stored value leaves the same remainder modulo numberOfLocks as its slot index, because
        /// compensation and rollover only ever add multiples of numberOfLocks.
        /// </summary>
        private static ulong[] _lastTimes = new ulong[numberOfLocks];

        /// <summary>
        /// Per slot: the sequence number given to the last id made in that slot's current
        /// millisecond value. It runs from 0 to 0x1FFF and wraps back to 0.
        /// </summary>
        private static uint[] _clockSeqs = new uint[numberOfLocks];

        /// <summary>
        /// Per slot: how far the slot's time has been pushed ahead of the system clock after the
        /// clock stepped back. It is reset to 0 once the clock reaches the slot's last time again.
        /// </summary>
        private static ulong[] _compensators = new ulong[numberOfLocks];

        // MAC address and PID do not change for the entire process lifetime, so it is more appropriate to cache
        // them in static variables:

        private static int _PID = UUID.getPID();
        /// <summary>
        /// Static initializers run in textual order, so _PID above is already set when
        /// getMACAddress mixes it in; moving this line above _PID would make it read 0.
        /// </summary>
        private static ulong _MAC_ADDRESS = UUID.getMACAddress();

        public const int ID_PRIORITY_OS_PID= 0;
        public const int ID_PRIORITY_OBJECTGRID_SERVER = 1;
        public const int ID_PRIORITY_WAS_SERVER = 2;
        public const int ID_PRIORITY_OBJECTGRID_CLIENT = 3;

        private static char[] _NIBBLE = new char[]{'0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F'};
        private static int currentIdPriority = 4;

        /** The serialized strings are constant: compute once per UUID instance and save */
        [NonSerialized]
        private string _cachedString;

        /** The serialized binary form is constant: compute once per UUID instance and save */
        [NonSerialized]
        private byte[] _cachedBytes;

        private ulong _uuidHigh;
        private ulong _uuidLow;

        // Since UUIDs are immutable, the hashCode can and should be cached. It is only computed upon
        // creation of a UUID - either as a current DCE variant or as a byte array:
        private int _hashCode;

        // Set when the UUID was built from a byte array that is not 16 bytes long
        private bool _unexpectedFormat = false;

        /// <summary>
        /// Runs after the field initializers and gives every slot its own lock object, so ids
        /// generated in different slots never wait on each other.
        /// </summary>
        static UUID()
        {
            _LOCK = new object[numberOfLocks];
            for (int i = 0; i < numberOfLocks; i++)
            {
                _LOCK[i] = new object();
            }
        }

        /** Constructs a UUID based on the current enviroment (time and hardware). */
        public UUID()
        {
            if (logger.IsEntryEnabled )
            {
                logger.Entry("UUID");
            }

            bool setTimestampAndClockSeq = false;
            uint setClockSeq = 0;
            // Milliseconds since 1970, measured from the local clock.
            TimeSpan span = DateTime.Now - new DateTime(1970,1,1,0,0,0);
            ulong now = Convert.ToUInt64(span.TotalMilliseconds);

            // The remainder picks the slot; e.g. now = 1029 with 512 slots gives slot 5.
            int index = (int)(now % numberOfLocks);

            lock (_LOCK[index]) {
                ulong lastTime = _lastTimes[index];
                // The clock moved forward or stayed put, so this slot needs no compensation.
                if (now >= lastTime) {
                    _compensators[index] = 0;
                }
                else {
                    // The clock stepped back. A first step, or one at least as large as the
                    // current compensator, sets the compensator to the gap, which brings now back
                    // to lastTime. A smaller step grows the existing compensator by numberOfLocks
                    // instead. Example in slot 5: lastTime 1029, now 517 and no compensator yet
                    // give a compensator of 512, and now becomes 1029.
                    ulong diff = lastTime - now;
                    ulong compensator = _compensators[index];
                    if (compensator == 0 || diff >= compensator) {
                        compensator = diff;
                    }
                    else {
                        compensator += numberOfLocks;
                    }
                    _compensators[index] = compensator;

                    now += compensator;
                }
                // The value matches the previous id in this slot, so only the sequence counter can
                // tell the two ids apart.
                setTimestampAndClockSeq = lastTime == now;

                if (setTimestampAndClockSeq) {
                    setClockSeq = _clockSeqs[index];
                    setClockSeq++;
                    // After 0x2000 ids share one value, the counter restarts at 0. The slot moves
                    // on by numberOfLocks, the next value with the same remainder, so the
                    // restarted counter pairs with a new time. The compensator grows by the same
                    // amount, so later calls in the same real millisecond also land ahead.
                    if (setClockSeq == 0x2000) {
                        setClockSeq = 0;
                        _compensators[index] += numberOfLocks;
                        now += numberOfLocks;
                        _lastTimes[index] = now;
                    }
                    _clockSeqs[index] = setClockSeq;
                }
                else {
                    // A new time value for this slot, so the counter starts over.
                    _clockSeqs[index] = 0;
                    _lastTimes[index] = now;
                }
            }

            if (logger.IsDebugEnabled)
            {
                logger.Debug("UUID: _lastTime = " + now);
                if (setTimestampAndClockSeq)
                    logger.Debug("UUID: Same time slice as last UUID, _clockSeq = " + setClockSeq);
                else
                    logger.Debug("UUID: Different time slice as last UUID, _clockSeq = 0");
            }

            // The low 44 bits hold about 557 years of milliseconds from 1970. The process ID
            // keeps its low 16 bits from bit 44 and the version nibble sits on top.
            _uuidHigh = _CURRENT_VERSION_ID | ((ulong)(_PID & 0xffff) << 44) | (now & 0x00000fffffffffffL);
            // The sequence counter, masked to 13 bits, fills bits 48 to 60. The low 48 bits of the
            // cached hardware value fill the bottom.
            _uuidLow = 0xe000000000000000L | ((setClockSeq & 0x00001fffUL) << 48);
            _uuidLow |= (_MAC_ADDRESS & 0x0000FFFFFFFFFFFFL);

            // Folds the halves together: the upper 32 bits of high ^ low XORed with its lower 32
            // bits. The sign bits brought in by the arithmetic shift lie above bit 31, and the
            // cast to int drops them.
            _hashCode = (int)(((long)(_uuidHigh ^ _uuidLow) >> 32) ^ (long)(_uuidHigh ^ _uuidLow));

            if (logger.IsExitEnabled )
            {
                logger.Exit("UUID: {0}", this);
            }
        }

        /** Constructs a UUID from a byte array.
         * @param bytes a 16-byte array; other lengths are kept as they are. It must not be null.
         * @exception ArgumentNullException if bytes is null.
         */
        public UUID(byte[] bytes)
        {
            if (logger.IsEntryEnabled )
            {
                logger.Entry("UUID[]: {0}", bytes == null ? "null" : toHexString(bytes));
            }

            // A null array is rejected before any field is set.
            if (bytes == null)
            {
                if (logger.IsExitEnabled)
                {
                    logger.Exit("UUID[]: NullPointerException");
                }
                throw new ArgumentNullException();
            }

            // Lengths other than 16 are kept as given. The halves stay 0, the hex string without
            // dashes becomes the cached string, and the hash is the sum of the bytes, e.g. {1, 2,
            // 3} gives 6. Equals, compareTo and the version checks test _unexpectedFormat and use
            // these values instead of the halves.
            if (bytes.Length != 16)
            {
                if (logger.IsDebugEnabled )
                {
                    logger.Debug("UUID[]: Unexpected format byte[] length != 16" );
                }
                _unexpectedFormat = true;
                _cachedBytes = new byte[bytes.Length];
                Array.Copy(bytes, _cachedBytes, bytes.Length);
                _cachedString = toHexString(bytes);
                for (int i=0; i<_cachedBytes.Length; i++) {
                    _hashCode += _cachedBytes[i];
                }
            }
            else
            {
                fillFromBytes(bytes);
            }
            if (logger.IsExitEnabled )
            {
                logger.Exit("UUID[]: {0}", this);
            }
        }

        /** Constructs a UUID from a String.
        * @param str a hex string of the standard dash format. It must not be null.
        */
        public UUID(String str)
        {
            if (logger.IsEntryEnabled)
            {
                logger.Entry("UUID str: {0}", str);
            }

            // Reads only the first 36 characters, so any text after the dashed form is ignored.
            // The group order undoes ToString: characters 14 to 17 become bytes 0 and 1, the top
            // of _uuidHigh. Characters 9 to 12 become bytes 2 and 3, characters 0 to 7 bytes 4 to
            // 7, and the last two groups bytes 8 to 15 in order. So new UUID(u.ToString()) equals
            // u for any 16-byte u.
            byte[] bytes = new byte[16];
            // String is in format "67cf2640-0122-1000-8000-00000a9ed5d6:1414102648924:e4b9f720:0:0"
            bytes[0] = byte.Parse(str.Substring(14, 2), System.Globalization.NumberStyles.AllowHexSpecifier);// byte
            bytes[1] = byte.Parse(str.Substring(16, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[2] = byte.Parse(str.Substring(9, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[3] = byte.Parse(str.Substring(11, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[4] = byte.Parse(str.Substring(0, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[5] = byte.Parse(str.Substring(2, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[6] = byte.Parse(str.Substring(4, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[7] = byte.Parse(str.Substring(6, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[8] = byte.Parse(str.Substring(19, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[9] = byte.Parse(str.Substring(21, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[10] = byte.Parse(str.Substring(24, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[11] = byte.Parse(str.Substring(26, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[12] = byte.Parse(str.Substring(28, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[13] = byte.Parse(str.Substring(30, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[14] = byte.Parse(str.Substring(32, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte
            bytes[15] = byte.Parse(str.Substring(34, 2), System.Globalization.NumberStyles.AllowHexSpecifier); // byte

            fillFromBytes(bytes);

            if (logger.IsExitEnabled)
            {
                logger.Exit("UUID str; {0}", this);
            }
        }

        /// <summary>
        /// Reads both halves big-endian: bytes 0 to 7 go into _uuidHigh with byte 0 as its top
        /// byte, and bytes 8 to 15 go into _uuidLow. The array needs at least 16 bytes.
        /// </summary>
        private void fillFromBytes(byte[] bytes)
        {
            if (logger.IsEntryEnabled )
            {
                logger.Entry("fillFromBytes: {0}", bytes == null ? "null" : toHexString(bytes));
            }

            _uuidHigh = (ulong)(
                    ((bytes[0] & 0xffL) << 56) |
                    ((bytes[1] & 0xffL) << 48) |
                    ((bytes[2] & 0xffL) << 40) |
                    ((bytes[3] & 0xffL) << 32) |
                    ((bytes[4] & 0xffL) << 24) |
                    ((bytes[5] & 0xffL) << 16) |
                    ((bytes[6] & 0xffL) << 8)  |
                    ( bytes[7] & 0xffL));

            _uuidLow = (ulong)(
                    ((bytes[8] & 0xffL)  << 56) |
                    ((bytes[9] & 0xffL) << 48) |
                    ((bytes[10] & 0xffL) << 40) |
                    ((bytes[11] & 0xffL) << 32) |
                    ((bytes[12] &  0xffL) << 24) |
                    ((bytes[13] &  0xffL)  << 16) |
                    ((bytes[14] &  0xffL)  << 8) |
                    ( bytes[15] & 0xffL));

            // Keeps the caller's array as the byte form, so toByteArray later returns this same
            // array instance.
            _cachedBytes = bytes;
            _hashCode = (int)(((long)(_uuidHigh ^ _uuidLow) >> 32) ^ (long)(_uuidHigh ^ _uuidLow));

            if (logger.IsExitEnabled )
            {
                logger.Exit("fillFromBytes:");
            }
        }

        /** @return the dashed hex form of this UUID, 36 characters. */
        public override string ToString()
        {
            // The groups are not in bit order. The first eight characters are the low 32 bits of
            // _uuidHigh, then come bits 32 to 47, then the top 16 bits, so the version nibble
            // lands at character 14. _uuidLow then prints in order, as 4 and 12 characters.
            if (_cachedString == null) {
                char[] nibbles = new char[36];
                nibbles[ 0] = _NIBBLE[(int)((_uuidHigh & 0xf0000000L) >> 28)];
                nibbles[ 1] = _NIBBLE[(int)((_uuidHigh & 0x0f000000L) >> 24)];
                nibbles[ 2] = _NIBBLE[(int)((_uuidHigh & 0x00f00000L) >> 20)];
                nibbles[ 3] = _NIBBLE[(int)((_uuidHigh & 0x000f0000L) >> 16)];
                nibbles[ 4] = _NIBBLE[(int)((_uuidHigh & 0x0000f000L) >> 12)];
                nibbles[ 5] = _NIBBLE[(int)((_uuidHigh & 0x00000f00L) >>  8)];
                nibbles[ 6] = _NIBBLE[(int)((_uuidHigh & 0x000000f0L) >>  4)];
                nibbles[ 7] = _NIBBLE[(int)((_uuidHigh & 0x0000000fL) >>  0)];

                nibbles[ 8] = '-';

                nibbles[ 9] = _NIBBLE[(int)((_uuidHigh & 0x0000f00000000000L) >> 44)];
                nibbles[10] = _NIBBLE[(int)((_uuidHigh & 0x00000f0000000000L) >> 40)];
                nibbles[11] = _NIBBLE[(int)((_uuidHigh & 0x000000f000000000L) >> 36)];
                nibbles[12] = _NIBBLE[(int)((_uuidHigh & 0x0000000f00000000L) >> 32)];

                nibbles[13] = '-';

                nibbles[14] = _NIBBLE[(int)((_uuidHigh &  0xf000000000000000L) >> 60)];
                nibbles[15] = _NIBBLE[(int)((_uuidHigh &  0x0f00000000000000L) >> 56)];
                nibbles[16] = _NIBBLE[(int)((_uuidHigh &  0x00f0000000000000L) >> 52)];
                nibbles[17] = _NIBBLE[(int)((_uuidHigh &  0x000f000000000000L) >> 48)];

                nibbles[18] = '-';

                nibbles[19] = _NIBBLE[(int)((_uuidLow &  0xf000000000000000L) >> 60)];
                nibbles[20] = _NIBBLE[(int)((_uuidLow &  0x0f00000000000000L) >> 56)];
                nibbles[21] = _NIBBLE[(int)((_uuidLow &  0x00f0000000000000L) >> 52)];
                nibbles[22] = _NIBBLE[(int)((_uuidLow &  0x000f000000000000L) >> 48)];

                nibbles[23] = '-';

                nibbles[24] = _NIBBLE[(int)((_uuidLow & 0x0000f00000000000L) >> 44)];
                nibbles[25] = _NIBBLE[(int)((_uuidLow & 0x00000f0000000000L) >> 40)];
                nibbles[26] = _NIBBLE[(int)((_uuidLow & 0x000000f000000000L) >> 36)];
                nibbles[27] = _NIBBLE[(int)((_uuidLow & 0x0000000f00000000L) >> 32)];
                nibbles[28] = _NIBBLE[(int)((_uuidLow & 0x00000000f0000000L) >> 28)];
                nibbles[29] = _NIBBLE[(int)((_uuidLow & 0x000000000f000000L) >> 24)];
                nibbles[30] = _NIBBLE[(int)((_uuidLow & 0x0000000000f00000L) >> 20)];
                nibbles[31] = _NIBBLE[(int)((_uuidLow & 0x00000000000f0000L) >> 16)];
                nibbles[32] = _NIBBLE[(int)((_uuidLow & 0x000000000000f000L) >> 12)];
                nibbles[33] = _NIBBLE[(int)((_uuidLow & 0x0000000000000f00L) >>  8)];
                nibbles[34] = _NIBBLE[(int)((_uuidLow & 0x00000000000000f0L) >>  4)];
                nibbles[35] = _NIBBLE[(int)((_uuidLow & 0x000000000000000fL) >>  0)];

                _cachedString = new String(nibbles);
            }
            return _cachedString;
        }

        public bool Equals(UUID other)
        {
            if (Object.ReferenceEquals(this, other)) return true;  // Both or neither are null.
            if ((object)other == null) return false;

            // A raw-byte id compares its bytes with the other id's byte form. When the other id is
            // a normal one, that form is 16 bytes long and the lengths differ, so the result is
            // false.
            if (_unexpectedFormat)
            {
                return _cachedBytes.SequenceEqual(other.toByteArray());
            }
            if (_uuidHigh != other._uuidHigh) return false;

            if (_uuidLow != other._uuidLow) return false;

            return true;
        }

        public override bool Equals(object other)
        {
            return (other is UUID) && Equals((UUID)other);
        }

        /// <summary>
        /// Computed once in the constructor that built this id; two 16-byte ids with equal halves
        /// fold to the same value.
        /// </summary>
        public override int GetHashCode() {
            return _hashCode;
        }

        /// <summary>
        /// Built big-endian from the two halves on the first call, mirroring fillFromBytes, then
        /// cached. Every call returns the same array, so all callers share it.
        /// </summary>
        public byte[] toByteArray()
        {
            if (logger.IsEntryEnabled )
            {
                logger.Entry("toByteArray:");
            }
            if (_cachedBytes == null) {
                _cachedBytes = new byte[16];
                _cachedBytes[0] = (byte)((_uuidHigh & 0xff00000000000000L) >> 56);
                _cachedBytes[1] = (byte)((_uuidHigh & 0x00ff000000000000L) >> 48);
                _cachedBytes[2] = (byte)((_uuidHigh & 0x0000ff0000000000L) >> 40);
                _cachedBytes[3] = (byte)((_uuidHigh & 0x000000ff00000000L) >> 32);
                _cachedBytes[4] = (byte)((_uuidHigh & 0x00000000ff000000L) >> 24);
                _cachedBytes[5] = (byte)((_uuidHigh & 0x0000000000ff0000L) >> 16);
                _cachedBytes[6] = (byte)((_uuidHigh & 0x000000000000ff00L) >>  8);
                _cachedBytes[7] = (byte)((_uuidHigh & 0x00000000000000ffL) >>  0);

                _cachedBytes[8] =  (byte)((_uuidLow &  0xff00000000000000L) >> 56);
                _cachedBytes[9] =  (byte)((_uuidLow &  0x00ff000000000000L) >> 48);
                _cachedBytes[10] = (byte)((_uuidLow &  0x0000ff0000000000L) >> 40);
                _cachedBytes[11] = (byte)((_uuidLow &  0x000000ff00000000L) >> 32);
                _cachedBytes[12] = (byte)((_uuidLow &  0x00000000ff000000L) >> 24);
                _cachedBytes[13] = (byte)((_uuidLow &  0x0000000000ff0000L) >> 16);
                _cachedBytes[14] = (byte)((_uuidLow &  0x000000000000ff00L) >>  8);
                _cachedBytes[15] = (byte)((_uuidLow &  0x00000000000000ffL) >>  0);
            }
            if (logger.IsExitEnabled )
            {
                logger.Exit("toByteArray: {0}", toHexString(_cachedBytes));
            }
            return _cachedBytes;
        }


        /// <summary>
        /// Orders by _uuidHigh and then by _uuidLow, both as unsigned values. Raw-byte ids fall
        /// back to comparing hash codes, so their order does not follow their content.
        /// </summary>
        public int compareTo(UUID other)
        {
            if (logger.IsEntryEnabled )
            {
                logger.Entry("compareTo: {0}", other);
            }
            int rc = 0;
            if (Equals(other))
                rc = 0;
            else if (_unexpectedFormat)
            {
                rc = this.GetHashCode().CompareTo(other.GetHashCode());
            }
            else
            {
                rc = _uuidHigh.CompareTo(other._uuidHigh);
                if (rc == 0)
                {
                    rc = _uuidLow.CompareTo(other._uuidLow);
                }
            }
            if (logger.IsExitEnabled )
            {
                logger.Exit("compareTo: {0}", rc);
            }
            return rc;
        }

        // Immutable, no copy necessary
        public UUID clone()
        {
            return this;
        }

        public bool isCurrentVersion()
        {
            // Raw-byte ids never report a version.
            if (_unexpectedFormat) return false;
            return ((_uuidHigh & _VERSION_MASK) == _CURRENT_VERSION_ID);
        }

        /// <summary>
        /// True when the version nibble is 2 or 3.
        /// </summary>
        public bool isOldVersion()
        {
            if (_unexpectedFormat) return false;
            ulong ver = _uuidHigh & _VERSION_MASK;
            return (ver >= _OLD_VERSION_ID) && (ver < _CURRENT_VERSION_ID);
        }

        /**
          * @return the process ID of the current process
          */
        private static int getPID() {
            return System.Diagnostics.Process.GetCurrentProcess().Id;
        }

        /// <summary>
        /// Picks a hardware address from interfaces whose address is neither empty nor locally
        /// administered. The first Ethernet-type interface wins at once. Failing that, the first
        /// Wireless80211 interface seen is used, or else the last qualifying interface of any other
        /// type.
        /// </summary>
        public static ulong getMACAddress() {
            ulong macAddress = 0L;
            bool Success = false;
            byte[] address = null;

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (!nic.GetPhysicalAddress().Equals(PhysicalAddress.None) && !isMacAddressEmptyOrLAA(nic.GetPhysicalAddress().GetAddressBytes()))
                {
                    if (nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet
                                    || nic.NetworkInterfaceType == NetworkInterfaceType.Ethernet3Megabit
                                    || nic.NetworkInterfaceType == NetworkInterfaceType.FastEthernetFx
                                    || nic.NetworkInterfaceType == NetworkInterfaceType.FastEthernetT
                                    || nic.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet)
                    {
                        address = nic.GetPhysicalAddress().GetAddressBytes();
                        break;
                    }
                    else if (!Success)
                    {
                        address = nic.GetPhysicalAddress().GetAddressBytes();
                        if (nic.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                            Success = true;
                    }
                }
            }

            if (address != null)
            {
                macAddress = bytesToUint64(address, 0);
            }
            else
            {
                // No usable interface: falls back to the host's first DNS address, taking the four
                // IPv4 bytes or the last eight IPv6 bytes. If the host has no address, a random
                // non-negative int is used.
                string hostName = Dns.GetHostName();
                IPHostEntry iphEntry = Dns.GetHostEntry(hostName);
                if (iphEntry.AddressList.Length > 0)
                {
                    byte[] addr = iphEntry.AddressList[0].GetAddressBytes();
                    if (addr.Length == 4)//IPv4
                    {
                        macAddress = bytesToUint64(addr, 0);
                    }
                    else//IPv6
                    {
                        macAddress = bytesToUint64(addr, 8);
                    }
                }
                else
                {
                    //no addresses? Seems impossible,unlikely to happen.
                    macAddress = (ulong)new Random().Next();
                }
            }
            // The process ID is ORed in from bit 32 upward, on top of whatever address bits sit
            // there.
            macAddress = ((ulong)_PID << 32) | macAddress;
            return macAddress;
        }

        /** Converts bytes to an uppercase hex string without dashes or braces. */
        public static string toHexString(byte[] b)
        {
            // A null array gives the text "null" rather than an exception.
            if (b == null) return "null";
            return toHexString(b, 0, b.Length);
        }

        /** Converts bytes to an uppercase hex string without dashes or braces. */
        public static string toHexString(byte[] b, int startIndex, int length)
        {
            if (b == null) return "null";
            // Each byte becomes two uppercase hex digits, high nibble first, e.g. 0x3A gives "3A".
            StringBuilder output = new StringBuilder(length*2);
            int end = startIndex + length;
            for (int pos=startIndex; pos<end; pos++)
            {
                output.Append(_NIBBLE[(b[pos] >> 4) & 0x0F]);
                output.Append(_NIBBLE[b[pos] & 0x0F]);
            }
            return output.ToString();
        }

        /// <summary>
        /// Big-endian over the bytes from startIndex to the end of the array. The last byte lands
        /// in the lowest 8 bits and each earlier byte sits 8 bits higher, e.g. {0x01, 0x02, 0x03}
        /// gives 0x010203.
        /// </summary>
        public static ulong bytesToUint64(byte[] barray, int startIndex)
        {
            ulong val = 0;
            int length = barray.Length;
            for (int i = startIndex; i < length; i++)
            {
                val = val | ((barray[i] & (ulong)0xff) << ((length - i - 1) * 8));
            }
            return val;
        }

        // Formats the bytes of a UUID as dashed hex groups.
        public static string ToString(byte[] uuid) {
            // Prints the bytes in array order as groups of 4, 2, 2, 2 and 6 bytes, so it needs at
            // least 16 bytes. For a UUID this differs from the instance ToString, which starts
            // with bytes 4 to 7.
            StringBuilder buffer = new StringBuilder(uuid.Length * 2);
            int pos = 0;
            buffer.Append(UUID.toHexString(uuid, pos, 4));
            pos += 4;
            buffer.Append("-");
            buffer.Append(UUID.toHexString(uuid, pos, 2));
            pos += 2;
            buffer.Append("-");
            buffer.Append(UUID.toHexString(uuid, pos, 2));
            pos += 2;
            buffer.Append("-");
            buffer.Append(UUID.toHexString(uuid, pos, 2));
            pos += 2;
            buffer.Append("-");
            buffer.Append(UUID.toHexString(uuid, pos, 6));
            return buffer.ToString();
        }

        /// <summary>
        /// True when the first six bytes are all zero, or when bit 0x02 of the first byte, the IEEE
        /// locally administered bit, is set.
        /// </summary>
        private static bool isMacAddressEmptyOrLAA(byte[] address)
        {
            bool isEmpty = true;
            for (int i = 0; i < 6; i++)
            {
                if (address[i] != 0)
                {
                    isEmpty = false;
                    break;
                }
            }
            if (!isEmpty)
            {
                isEmpty = (address[0] & 0x02) == 0 ? false : true;
            }

            return isEmpty;
        }
    }
}
