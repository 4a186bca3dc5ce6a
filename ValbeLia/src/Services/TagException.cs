/*
 * Sealed exception built from a message only, with nullable annotations on.
 */
#nullable enable
using System;

namespace ValbeLia.Services;

public sealed class TagException : Exception
    {
        public TagException(string message) : base(message) { }
    }
