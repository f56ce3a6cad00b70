/*
 * Provides a static check on the underlying library, plus the Access and NodeType enums that
 * Node.cs casts to and from the managed layer's values.
 */
using System;

namespace RalroDex
{
    public class Library
    {
        public static bool IsGood
        {
            get
            {
                return ManagedRalroDexLibrary.IsGood();
            }
        }
    }

    public enum Access
    {
        Unknown = 0,
        NI = 1,
        NA = 2,
        RO = 3,
        WO = 4,
        RW = 5
    }

    /// <summary>
    /// Numbers must match ManagedRalroDexNodeType, because BaseNode.Create casts these values to it
    /// to pick a case.
    /// </summary>
    public enum NodeType
    {
        Unknown = 0,
        Value = 1,
        Base = 2,
        Integer = 3,
        Boolean = 4,
        Command = 5,
        Float = 6,
        String = 7,
        Register = 8,
        Category = 9,
        Enumeration = 10,
        EnumEntry = 11,
        Port = 12,
    }
}
