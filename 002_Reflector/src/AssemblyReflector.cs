/*
 * Applies a plain-text settings file to static fields through reflection. Init reads the lines in
 * order. A bracketed line picks the type that the following lines target. Each other line names
 * modifiers, a field and a value, which is converted to the field's type and stored. The chosen
 * type is the only state carried from line to line, and any problem is printed to the console and
 * the line skipped rather than thrown.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Reflector
{
    public static class AssemblyReflector
    {
        public static void Init(string filePath)
        {
            if (!File.Exists(filePath))
            {
                Console.WriteLine("File does not exist. Returning.");
                return;
            }

            var lines = File.ReadAllLines(filePath);
            Type currentClass = null;

            foreach (var line in lines)
            {
                // Lines starting with "//" are treated as comments.
                if (string.IsNullOrWhiteSpace(line) || line.StartsWith("//")) continue;

                if (line.StartsWith("["))
                {
                    // Trim removes brackets only at the ends, so the name inside must be a full
                    // type name such as Namespace.Type.
                    var className = line.Trim('[', ']');
                    // Without an assembly part, Type.GetType searches only the calling assembly
                    // and the core library, hence the loop over all loaded assemblies below.
                    currentClass = Type.GetType(className);

                    if (currentClass == null)
                    {
                        Console.WriteLine($"Class '{className}' not found in the current assembly. Trying loaded assemblies...");
                        foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            currentClass = asm.GetType(className);
                            if (currentClass != null)
                            {
                                Console.WriteLine($"Class '{className}' found in assembly '{asm.FullName}'.");
                                break;
                            }
                        }
                    }

                    // currentClass stays null here, so field lines are ignored until a later
                    // header resolves.
                    if (currentClass == null)
                    {
                        Console.WriteLine($"Class '{className}' not found in any loaded assemblies. Skipping.");
                    }
                }
                else if (currentClass != null)
                {
                    // For example, "public static Speed = 2.5" splits into public, static, Speed
                    // and 2.5. Because spaces and commas also split, a value containing either is
                    // cut to its last piece.
                    var parts = line.Split(new[] { ',', ' ', '=' }, StringSplitOptions.RemoveEmptyEntries);
                    // A line with fewer than three tokens, such as "Speed = 2.5", is ignored
                    // without a message.
                    if (parts.Length >= 3)
                    {
                        var modifiers = parts.Take(parts.Length - 2).ToArray();
                        var fieldName = parts[parts.Length - 2];
                        var value = parts.Last();

                        value = value.Trim('"');

                        BindingFlags flags = BindingFlags.Default;

                        // Matching ignores case, and words outside the switch, such as readonly,
                        // add no flag.
                        foreach (var modifier in modifiers)
                        {
                            switch (modifier.ToLower())
                            {
                                case "public":
                                    flags |= BindingFlags.Public;
                                    break;
                                case "private":
                                case "protected":
                                    flags |= BindingFlags.NonPublic;
                                    break;
                                case "static":
                                    flags |= BindingFlags.Static;
                                    break;
                            }
                        }

                        // Reflection returns a field only when the flags hold Static or Instance
                        // and also Public or NonPublic. A line therefore needs static plus an
                        // access word, and only static fields can match.
                        var field = currentClass.GetField(fieldName, flags);
                        if (field == null)
                        {
                            Console.WriteLine($"Field '{fieldName}' not found in class '{currentClass.FullName}'.");
                            continue;
                        }

                        // Numbers are read in the invariant culture, so a decimal point is always '.';
                        // an enum takes its member's name, and a value that does not convert skips the line.
                        object convertedValue;
                        try
                        {
                            convertedValue = field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType, CultureInfo.InvariantCulture);
                            // These branches parse again after ChangeType has already succeeded,
                            // and their result replaces it; a parse failure here still reaches the
                            // catch.
                            if (field.FieldType == typeof(bool))
                            {
                                convertedValue = bool.Parse(value);
                            }
                            else if (field.FieldType == typeof(double) || field.FieldType == typeof(float))
                            {
                                convertedValue = field.FieldType == typeof(float) ? (object)float.Parse(value, CultureInfo.InvariantCulture) : double.Parse(value, CultureInfo.InvariantCulture);
                            }
                        }
                        catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException || e is ArgumentException)
                        {
                            Console.WriteLine($"Value '{value}' cannot be converted to '{field.FieldType.Name}' for field '{fieldName}'. Skipping.");
                            continue;
                        }

                        // The target is null because every matched field is static.
                        field.SetValue(null, convertedValue);
                    }
                }
            }

            // This prints whenever the file exists, even if every line was skipped.
            Console.WriteLine("Configuration loaded successfully.");
        }
    }
}
