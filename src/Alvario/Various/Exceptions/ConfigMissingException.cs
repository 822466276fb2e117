/*
 * Defines an exception that only passes its message to the base Exception.
 */
using System;

namespace Alvario.Various.Exceptions {
    public class ConfigMissingException : Exception {

        public ConfigMissingException(string msg) : base(msg) {}
    }
}
