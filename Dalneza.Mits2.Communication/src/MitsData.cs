/*
 * Declares the enums that describe MITS data: the value types of fields, field attribute flags,
 * authentication versions and client compatibility levels. Several members are aliases that share
 * another member's number, and [Serializable] lets these enums travel inside serialized objects. A
 * few AdoDataTypes values are written in decimal among the hex ones: BigInt 20 is 0x14, WChar 130
 * is 0x82 and VarChar 200 is 0xc8.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Dalneza.Mits2.Communication
{
    /// <summary>
    /// Defines the data types that may be used in MITS data structures.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Naming", "CA1717:OnlyFlagsEnumsShouldHavePluralNames")]
    public enum AdoDataTypes
    {
        /// <summary>
        /// Indicates a null value (like DBNull in ADO).
        /// </summary>
        Empty = 0x0,
        /// <summary>
        /// Indicates a 16-bit signed integer (DBTYPE_I2).
        /// </summary>
        SmallInt = 0x2,
        /// <summary>
        /// Indicates a 32-bit signed integer (DBTYPE_I4).
        /// </summary>
        Integer = 0x3,
        /// <summary>
        /// Indicates a single-precision floating-point value (DBTYPE_R4).
        /// </summary>
        Single = 0x4,
        /// <summary>
        /// Indicates a double-precision floating-point value (DBTYPE_R8).
        /// </summary>
        Double = 0x5,
        /// <summary>
        /// Indicates a currency value (DBTYPE_CY).
        /// </summary>
        Currency = 0x6,
        /// <summary>
        /// Indicates a date value (DATE). A date is stored as a double, the whole part is the number of days since December 30, 1899, and the fractional part is a fraction of a day.
        /// </summary>
        Date = 0x7,
        /// <summary>
        /// Indicates a null-terminated Unicode character string (DBTYPE_BSTR).
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "BSTR")]
        BSTR = 0x8,
        /// <summary>
        /// Indicates a pointer to an IDispatch interface on a COM object (DBTYPE_IDISPATCH).
        /// </summary>
        IDispatch = 0x9,
        /// <summary>
        /// Indicates a 32-bit error code (DBTYPE_ERROR).
        /// </summary>
        Error = 0xa,
        /// <summary>
        /// Indicates a Boolean value (DBTYPE_BOOL).
        /// </summary>
        Boolean = 0xb,
        /// <summary>
        /// Indicates an Automation variant (DBTYPE_VARIANT).
        /// </summary>
        Variant = 0xc,
        /// <summary>
        /// Indicates a pointer to an IUnknown interface on a COM object (DBTYPE_IUnknown).
        /// </summary>
        IUnknown = 0xd,
        /// <summary>
        /// Indicates an exact numeric value with a fixed precision and scale (DBTYPE_DECIMAL).
        /// </summary>
        Decimal = 0xe,
        /// <summary>
        /// Indicates a 1-byte signed integer.
        /// </summary>
        TinyInt = 0x10,
        /// <summary>
        /// Indicates a 1-byte unsigned integer.
        /// </summary>
        UnsignedTinyInt = 0x11,
        /// <summary>
        /// Indicates a 2-byte unsigned integer.
        /// </summary>
        UnsignedSmallInt = 0x12,
        /// <summary>
        /// Indicates a 4-byte unsigned integer.
        /// </summary>
        UnsignedInt = 0x13,
        /// <summary>
        /// Indicates an 8-byte signed integer.
        /// </summary>
        BigInt = 20,
        /// <summary>
        /// Indicates an 8-byte unsigned integer.
        /// </summary>
        UnsignedBigInt = 0x15,
        /// <summary>
        /// Indicates a 64-bit value representing the number of 100-nanosecond intervals since January 1, 1601 (DBTYPE_FILETIME).
        /// </summary>
        FileTime = 0x40,
        /// <summary>
        /// Indicates a globally unique identifier (GUID) (DBTYPE_GUID).
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "GUID")]
        GUID = 0x48,
        /// <summary>
        /// Indicates a binary value (DBTYPE_BYTES).
        /// </summary>
        Binary = 0x80,
        /// <summary>
        /// Indicates a null-terminated character string (DBTYPE_STR).
        /// </summary>
        Char = 0x81,
        /// <summary>
        /// Indicates a null-terminated Unicode character string (DBTYPE_WSTR).
        /// </summary>
        WChar = 130,
        /// <summary>
        /// Indicates an exact numeric value with a fixed precision and scale (DBTYPE_NUMERIC).
        /// </summary>
        Numeric = 0x83,
        /// <summary>
        /// Indicates a user-defined variable (DBTYPE_UDT).
        /// </summary>
        UserDefined = 0x84,
        /// <summary>
        /// Indicates a date value (yyyymmdd) (DBTYPE_DBDATE).
        /// </summary>
        DBDate = 0x85,
        /// <summary>
        /// Indicates a time value (hhmmss) (DBTYPE_DBTIME).
        /// </summary>
        DBTime = 0x86,
        /// <summary>
        /// Indicates a date/time stamp (yyyymmddhhmmss plus a fraction in billionths) (DBTYPE_DBTIMESTAMP).
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1702:CompoundWordsShouldBeCasedCorrectly", MessageId = "TimeStamp")]
        DBTimeStamp = 0x87,
        /// <summary>
        /// Indicates a chapter value (DBTYPE_HCHAPTER).
        /// </summary>
        Chapter = 0x88,
        /// <summary>
        /// Indicates a FILETIME object (DBTYPE_FILETIME).
        /// </summary>
        DBFileTime = 0x89,
        /// <summary>
        /// Indicates an Automation PROPVARIANT (DBTYPE_PROP_VARIANT).
        /// </summary>
        PropVariant = 0x8a,
        /// <summary>
        /// Indicates a numeric value (DBTYPE_VAR_NUMERIC).
        /// </summary>
        VarNumeric = 0x8b,
        /// <summary>
        /// Indicates a string value (Parameter object only).
        /// </summary>
        VarChar = 200,
        /// <summary>
        /// Indicates a long string value (Parameter object only).
        /// </summary>
        LongVarChar = 0xc9,
        /// <summary>
        /// Indicates a null-terminated Unicode character string (Parameter object only).
        /// </summary>
        VarWChar = 0xca,
        /// <summary>
        /// Indicates a long null-terminated string value (Parameter object only).
        /// </summary>
        LongVarWChar = 0xcb,
        /// <summary>
        /// Indicates a binary value (Parameter object only).
        /// </summary>
        VarBinary = 0xcc,
        /// <summary>
        /// Indicates a long binary value (Parameter object only).
        /// </summary>
        LongVarBinary = 0xcd,
        /// <summary>
        /// From here on every member is an alias that adds a name but no new value, so adTinyInt
        /// and TinyInt are both 0x10 and compare equal.
        /// </summary>
        adTinyInt = TinyInt,
        adInteger = Integer,
        adDouble = Double,
        adDate = Date,
        adChar = Char,
        adVarChar = VarChar,
        adGUID = GUID,
        /// <summary>
        /// Because aliases share numbers, Enum.ToString and Enum.GetName on 200 may return VarChar,
        /// adVarChar or String; code that needs a stable result should compare values, not names.
        /// </summary>
        String = VarChar,
        /// <summary>
        /// DbString and DbWString alias Char (0x81) and WChar (0x82).
        /// </summary>
        DbString = Char,
        DbWString = WChar,
        /// <summary>
        /// BigChar maps to VarWChar (0xca), BigVarChar to LongVarWChar (0xcb), Text to LongVarChar
        /// (0xc9) and BigText to BSTR (0x8), so these names alone don't show which underlying type
        /// is meant.
        /// </summary>
        BigChar = VarWChar,
        BigVarChar = LongVarWChar,
        Text = LongVarChar,
        BigText = BSTR,
        BinaryString = VarBinary,
        /// <summary>
        /// Guid and GUID differ only in case and are both 0x48; C# keeps them as separate members,
        /// while a case-insensitive Enum.Parse may match either.
        /// </summary>
        Guid = GUID,
    }

    /// <summary>
    /// A flags enum whose members combine with |; for example, Updatable | IsNullable is 0x24.
    /// Unspecified is -1, with all bits set, so it is not a single flag: HasFlag(Unspecified) is
    /// true only for -1 itself, and any value &amp; Unspecified returns the value unchanged. The
    /// CA2217 suppression covers this member.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Usage", "CA2217:DoNotMarkEnumsWithFlags")]
    [Flags]
    public enum AdoFieldAttributes
    {
        /// <summary>
        /// None is 0, the value of a new variable of this type, and Default below aliases it;
        /// HasFlag(None) is always true.
        /// </summary>
        None = 0x0,
        /// <summary>
        /// Indicates that it is unknown whether the provider can return strings with trailing white space.
        /// This flag is not used by ADO. Checking the settings of this constant has no effect on ADO operation.
        /// </summary>
        Unspecified = -1,
        /// <summary>
        /// Indicates that it is not necessary to read the value of the field when the Recordset is opened or refreshed 
        /// but only when it is explicitly requested.
        /// </summary>
        MayDefer = 0x2,
        /// <summary>
        /// Indicates that it is possible to write to the field.
        /// </summary>
        Updatable = 0x4,
        /// <summary>
        /// Indicates that the provider cannot determine whether it is possible to write to the field.
        /// </summary>
        UnknownUpdatable = 0x8,
        /// <summary>
        /// Indicates that the field contains fixed-length data.
        /// </summary>
        Fixed = 0x10,
        /// <summary>
        /// Indicates that the field accepts null values.
        /// </summary>
        IsNullable = 0x20,
        /// <summary>
        /// Indicates that it is possible to retrieve null values from the field. 
        /// All providers correctly set this value.
        /// </summary>
        MayBeNull = 0x40,
        /// <summary>
        /// Indicates that the field is a Long Binary (Memo or LVarChar) field.
        /// </summary>
        Long = 0x80,
        /// <summary>
        /// These members are single bits as well; no member uses 0x1, 0x400, 0x800 or 0x2000.
        /// </summary>
        RowId = 0x100,
        RowVersion = 0x200,
        CacheDeferred = 0x1000,
        NegativeScale = 0x4000,
        /// <summary>
        /// KeyColumn, 0x8000, is the highest bit defined and still fits in a positive int.
        /// </summary>
        KeyColumn = 0x8000,
        /// <summary>
        /// Default adds no new value, so formatting 0 prints either Default or None.
        /// </summary>
        Default = None,
    }

    /// <summary>
    /// Stored as a byte, as the CA1028 suppression notes, so every value fits in one byte. No
    /// member has the value 4; casting 4 still produces an AuthenticationVersion, but
    /// Enum.IsDefined rejects it.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Design", "CA1028:EnumStorageShouldBeInt32")]
    public enum AuthenticationVersion : byte
    {
        UppercasePasswordSHA1 = 0,
        UpperAndCaseSensitivePasswordsSHA1 = 1,
        CaseSensitivePasswordSHA1 = 2,
        Rfc2898PasswordDerivedSHA1 = 3,
        /// <summary>
        /// Ignore is 5, outside the 0 to 3 run of the other members, so a range check such as value
        /// &lt;= 3 excludes it.
        /// </summary>
        Ignore = 5,
    }

    /// <summary>
    /// Later levels have larger numbers, so levels can be compared as integers: None 0 &lt; V1_0 1
    /// &lt; V1_1 2 &lt; V2_0 10.
    /// </summary>
    [Serializable]
    public enum ClientSWCompatibilityLevel
    {
        /// <summary>
        /// None is 0, the value of an unset field of this type.
        /// </summary>
        None = 0,
        /// <summary>
        /// ComAliasName records the Clm-prefixed name this member carries on the COM side, and the
        /// CA1707 suppression covers the underscore in V1_0.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [System.Runtime.InteropServices.ComAliasName("ClmClientStationV1_0")]
        ClientStationV1_0 = 1,
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [System.Runtime.InteropServices.ComAliasName("ClmClientStationV1_1")]
        ClientStationV1_1 = 2,
        [SuppressMessage("Microsoft.Naming", "CA1707:IdentifiersShouldNotContainUnderscores")]
        [System.Runtime.InteropServices.ComAliasName("ClmClientStationV2_0")]
        ClientStationV2_0 = 10,
        /// <summary>
        /// Level10 is an alias of ClientStationV2_0 and shares its value, 10.
        /// </summary>
        Level10 = ClientStationV2_0,
    }
}
