/*
 * Pairs a communication bus type with its name; default is NONE_AVAILABLE.
 */
using SelsaLin;
using OzCanDriverLib;

namespace SeldaNia
{
    public struct AvailBusses
    {
        public OzCommTypes type;
        public string name;
    }
}
