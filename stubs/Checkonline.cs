// Stand-in for the maker's online check service, which can't be had here. It always refuses, so
// nothing that asks it is let through.
namespace Checkonline
{
    public static class ServicoCheckonline
    {
        public static bool Verifica(string programa)
        {
            return false;
        }
    }
}
