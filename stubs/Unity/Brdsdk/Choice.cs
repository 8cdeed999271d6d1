// Stand-in for the Bright SDK's consent choice (Brdsdk): the SDK itself starts nothing and pays nothing.
namespace Brdsdk
{
    public enum Choice
    {
        None = 0,
        Peer = 1,
        NotPeer = 2
    }
}
