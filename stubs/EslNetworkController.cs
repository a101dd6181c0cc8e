// Stand-in for the ESL network controller of the full ESL control system, which commands the
// base stations. EBSFinder only starts it; this stand-in does nothing.
namespace Mivanix.EslControl
{
    public static class EslNetworkController
    {
        public static void Init() { }

        public static void Start() { }
    }
}
