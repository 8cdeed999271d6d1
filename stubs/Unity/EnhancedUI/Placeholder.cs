// Stand-in for the EnhancedScroller asset's EnhancedUI namespace (its helpers such as SmallList): src
// imports it but uses nothing from it, so it holds only this placeholder.
namespace EnhancedUI
{
    internal static class Placeholder
    {
    }
}
