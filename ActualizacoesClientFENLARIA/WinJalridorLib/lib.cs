namespace WinJalridorLib {
    // State of the online check that Program runs before the menu.
    public static class lib {
        public static bool CheckonlineFinished;
        public static bool Runsonline;
    }
}
