using Microsoft.FSharp.Core;

public static partial class Program
{
  /// <summary>
  /// The translation without "-u" and without a limit: the 10000-state cap.
  /// </summary>
  internal partial class CommandLineAction
  {
    public override Unit Invoke(Unit unitVar)
    {
      Program.translate_to_prism_language(args[1], AMSR.Model.default_state_space_limit);
      return null;
    }
  }
  /// <summary>
  /// The translation without "-u", with the limit in args[2].
  /// </summary>
  internal partial class CommandLineLimitedAction
  {
    public override Unit Invoke(Unit unitVar)
    {
      Program.translate_to_prism_language(args[1], int.Parse(args[2]));
      return null;
    }
  }
}
