/*
 * Starts the program: Main takes no arguments and calls Launcher.Execute.
 */
namespace AmsrTranslator
{
  internal static class EntryPoint
  {
    public static void Main()
    {
      Launcher.Execute();
    }
  }
}
