/*
 * True when two Versions differ by value; two nulls count as equal.
 */
using System;

namespace CommonSystem.Common.Base.Scripts.Scripts
{
    public static class VersionExtensions
    {
        public static bool IsDifferentThan(this Version version, Version other) => version != other;
    }
}
