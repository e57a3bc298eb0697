using Dalneza.Mits2.Communication.Clients.Internal;

namespace Dalneza.Mits2.Communication.Clients.Instruments
{
    /// <summary>Static database for helper functions regarding persist data.</summary>
    /// <remarks>This class must be internal because of the internal helper function(s).</remarks>
    internal static class PersistHelper
    {
        /// <summary>Returns the Group Type attribute of the specified persist data.</summary>
        public static InstrumentGroupAttributes GetGroupType(InstrumentPersistData persistData)
        {
            // Accesses an internal member so an intermediate cast is needed from the public type
            IInstrumentPersistDataAccess access = persistData;
            // The implicit conversion to IInstrumentPersistDataAccess exposes GroupType, which is
            // not reachable through the public InstrumentPersistData surface.
            return access.GroupType;
        }

        /// <summary>Determines if the specified instrument group persist data represents a group type.</summary>
        public static bool IsGroupType(InstrumentPersistData persistData)
        {
            // True for either a plain group or a group collection; any other GroupType value gives
            // false.
            return IsInstrumentGroup(persistData) || IsInstrumentGroupCollection(persistData);
        }

        /// <summary>Determines if the excpected value of persist id 2 in an group persist data object represents a group type.</summary>
        public static bool IsGroupType(long groupPersistId2)
        {
            // The group flags live in the upper 32 bits of persist id 2; for example
            // 0x0000000300000000 gives 3, which has both bit 1 and bit 2 set.
            int intValue = (int)(groupPersistId2 >> 32);
            // Bit value 1 marks a group and bit value 2 a group collection; either one makes it a
            // group type, and higher bits are ignored.
            return (intValue & 1) == 1 || (intValue & 2) == 2;
        }

        /// <summary>Determines if the specified instrument group persist data represents an instrument group.</summary>
        public static bool IsInstrumentGroup(InstrumentPersistData persistData)
        {
            IInstrumentPersistDataAccess access = persistData;
            return access.GroupType == InstrumentGroupAttributes.Group;
        }

        /// <summary>Determines if the specified instrument group persist data represents an instrument group collection.</summary>
        public static bool IsInstrumentGroupCollection(InstrumentPersistData persistData)
        {
            IInstrumentPersistDataAccess access = persistData;
            return access.GroupType == InstrumentGroupAttributes.GroupCollection;
        }

        /// <summary>Returns the group identifier of the specified instrument group persist data object.</summary>
        public static int GetGroupId(InstrumentPersistData persistData)
        {
            IInstrumentPersistDataAccess access = persistData;
            return access.GroupId;
        }

        /// <summary>Returns the group Filter Index of the specified instrument group persist data object.</summary>
        public static int GetGroupFilterIndex(long groupPersistId1, long groupPersistId2)
        {
            // The Index is always in the first (lower) int32
            return (int)groupPersistId1;
        }

        /// <summary>Returns the group Filter IsTradable of the specified instrument group persist data object.</summary>
        public static bool GetGroupFilterIsTradable(long groupPersistId1, long groupPersistId2)
        {
            // Bit value 4 of the upper int32 of persist id 2 carries the tradable filter flag;
            // 0x0000000500000000 gives 5, which is tradable.
            int intValue = (int)(groupPersistId2 >> 32);
            return (intValue & 4) == 4;
        }

        /// <summary>Returns the group Filter IsSmartMode of the specified instrument group persist data object.</summary>
        public static bool GetGroupFilterIsSmartMode(long groupPersistId1, long groupPersistId2)
        {
            // Bit value 8 of the same upper int32 carries the smart-mode flag, independent of bits
            // 1, 2 and 4.
            int intValue = (int)(groupPersistId2 >> 32);
            return (intValue & 8) == 8;
        }

        /// <summary>Returns the group attributes of the specified instrument group persist data object.</summary>
        public static InstrumentGroupAttributes GetGroupAttributes(long groupPersistId1, long groupPersistId2)
        {
            // The whole upper int32 is cast to the enum, so the tradable and smart-mode bits come
            // along and can make the value match no single named member.
            return (InstrumentGroupAttributes)(int)(groupPersistId2 >> 32);
        }

        /// <summary>Returns true if the specified instrument group persist data object has a valid index in the group.</summary>
        public static bool HasValidIndexInGroup(long groupPersistId1, long groupPersistId2)
        {
            int index = GetGroupFilterIndex(groupPersistId1, groupPersistId2);
            // A lower int32 of -1 (all 32 bits set) means the group has no index; any other value,
            // zero included, counts as valid.
            return index != -1;
        }
    }
}
