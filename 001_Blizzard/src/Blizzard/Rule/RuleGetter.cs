using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace Blizzard.Rule
{
  public enum RuleType { Boolean, Integer, Float }

  /// <summary>
  /// One rule of Blizzard/rules.txt; ruleValue is a bool, an int or a float after ruleType.
  /// </summary>
  public class RuleContainer
  {
    public string categoryTitle;
    public string title;
    public object ruleValue;
    public RuleType ruleType;
  }

  /// <summary>
  /// Reads and writes Blizzard/rules.txt, one rule a line: category|title|type|value.
  /// </summary>
  public static class RuleGetter
  {
    private const string RulesPath = "Blizzard/rules.txt";
    private static List<RuleContainer> rules = new List<RuleContainer>();

    public static List<RuleContainer> GetAllRules() => rules;

    /// <summary>
    /// Reads the rules again, in file order; without the file there are none.
    /// </summary>
    public static void Register()
    {
      rules = new List<RuleContainer>();
      if (!File.Exists(RulesPath)) return;
      foreach (string line in File.ReadAllLines(RulesPath))
      {
        string[] parts = line.Split('|');
        if (parts.Length != 4) continue;
        RuleType type = Enum.Parse<RuleType>(parts[2]);
        rules.Add(new RuleContainer
        {
          categoryTitle = parts[0],
          title = parts[1],
          ruleType = type,
          ruleValue = type == RuleType.Boolean ? bool.Parse(parts[3])
            : type == RuleType.Integer ? int.Parse(parts[3], CultureInfo.InvariantCulture)
            : float.Parse(parts[3], CultureInfo.InvariantCulture)
        });
      }
    }

    /// <summary>
    /// Writes the new value into the rule's line; every other line stays as it was.
    /// </summary>
    public static void WriteRule(RuleContainer rule, object value)
    {
      string[] lines = File.ReadAllLines(RulesPath);
      for (int i = 0; i < lines.Length; i++)
      {
        string[] parts = lines[i].Split('|');
        if (parts.Length == 4 && parts[0] == rule.categoryTitle && parts[1] == rule.title)
        {
          parts[3] = Convert.ToString(value, CultureInfo.InvariantCulture);
          lines[i] = string.Join("|", parts);
        }
      }
      File.WriteAllLines(RulesPath, lines);
    }
  }
}
