// Stand-in for the Unity Mobile Input plug-in (native text fields): plain, there is no native
// keyboard here.
namespace UMI
{
    public static class MobileInput
    {
        public static bool IsInitialized { get; private set; }

        public static void Init() => IsInitialized = true;
    }
}
