/*
 * Declares an empty internal class with no members.
 */
using RestSharp;

namespace TorlaVex.ServerCommunicate.StaticConfig
{
    class StaticConfig
    {
    }
}
