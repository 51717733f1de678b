/*
 * Loads the DEXi model named by the single command-line argument and prints it: the attribute
 * lists, aligned tables of descriptions and scales, the first attribute's children, rule table and
 * admissible bounds, and then one evaluated random alternative. Main computes one column width,
 * maxLen, and reuses it for every table, with EmptyStr supplying the padding. DumpFunction and
 * DumpBounds each walk the rule indexes of the attribute they are given. The program returns 0 on
 * success.
 */
using System;
using System.Collections.Generic;

using DEXi;
using Attribute = DEXi.Attribute;

namespace TestDEXi
{
    class TestDEXi
    {
        static int Main(string[] args)
        {
            try
            {
                // check number of arguments
                if (args.Length != 1)
                {
                    Console.WriteLine("Usage: TestDEXi input_DEXi_model.dxi");
                    // Exit code 1 is returned for a wrong argument count or an exception.
                    return 1;
                }

                // load xml file
                Model model = new Model(args[0]);

                // dump attributes
                Console.WriteLine("\nAttributes:");
                Console.WriteLine("  Basic: " + model.AttributesToString(model.Basic));
                Console.WriteLine("  Aggregate: " + model.AttributesToString(model.Aggregate));
                Console.WriteLine("  Linked: " + model.AttributesToString(model.Linked));
                Console.WriteLine("  AllAttributes: " + model.AttributesToString(model.AllAttributes));

                // get max attribute name length
                List<Attribute> attrList = model.AllAttributes;
                // The column width is the longest name plus two spaces per level; for example,
                // "Cost" at level 2 counts as 4 + 4 = 8.
                int maxLen = 0;

                for (int i = 0; i < attrList.Count; i++)
                {
                    int len = attrList[i].Name.Length + 2 * attrList[i].Level;
                    if (len > maxLen) maxLen = len;
                }
                // The extra position guarantees at least one space between the widest indented
                // name and the text that follows it.
                maxLen++;

                // dump attributes and descriptions
                Console.WriteLine("\nAttributes and descriptions:");

                for (int i = 0; i < attrList.Count; i++)
                {
                    Attribute a = attrList[i];

                    // prepend the name length with indents
                    string name = a.Name;
                    int nameLen = name.Length;
                    int nameIndent = 2 * a.Level;

                    // With maxLen 11, "Cost" at level 2 gets 4 spaces of indent, the name, and
                    // then 11 - 4 - 4 = 3 spaces, so the description starts in column 11.
                    Console.WriteLine(EmptyStr(nameIndent) + name + EmptyStr(maxLen - nameLen - nameIndent) + a.Description);
                }

                // dump attributes and scales
                Console.WriteLine("\nAttributes and scales:");

                for (int i = 0; i < attrList.Count; i++)
                {
                    Attribute a = attrList[i];

                    // prepend the name length with indents
                    string name = a.Name;
                    int nameLen = name.Length;
                    int nameIndent = 2 * a.Level;
                    string scale = "";

                    // A scale prints as its value names for indexes 0 to ScaleSize - 1, joined by
                    // semicolons.
                    for (int j = 0; j < a.ScaleSize; j++)
                    {
                        string scaleValue = a.ScaleValue(j);
                        if (scale != "") scale += ";";
                        scale += scaleValue;
                    }

                    Console.WriteLine(EmptyStr(nameIndent) + name + EmptyStr(maxLen - nameLen - nameIndent) + scale);
                }

                // process the root attribute
                Attribute root = attrList[0];
                // The first entry of AllAttributes is treated as the root. An empty list throws at
                // the indexer before this check, and the exception lands in the catch, which
                // returns 1.
                if (root != null)
                {
                    // dump root attribute
                    Console.WriteLine("\nRoot attribute " + root.Name + " has " + root.AttributeCount + " attribute(s):");
                    for (int i = 0; i < root.AttributeCount; i++)
                    {
                        Attribute attr = root.Attributes[i];
                        Console.WriteLine("  Attribute " + i + "=" + attr.Name);
                    }

                    // dump function and bounds
                    if (root.RuleCount >= 0)
                    {
                        // The rule table is printed before its bounds. Both methods iterate rule
                        // indexes 0 to RuleCount - 1 on the same attribute.
                        DumpFunction(root);
                        DumpBounds(root);
                    }

                    // evaluate a random alternative
                    Console.WriteLine("\nEvaluating a random alternative");
                    Random rand = new Random();

                    // Inputs are cleared before each basic attribute at position i gets a value.
                    // rand.Next(n) yields 0 to n - 1, so each input is a valid scale index.
                    model.ClearInputValues();

                    for (int i = 0; i < model.Basic.Count; i++)
                        model.SetInputValue(i, rand.Next(model.Basic[i].ScaleSize), 1.0, true);

                    model.Evaluate(Model.Evaluation.Random, true);

                    Console.WriteLine("\nInput values:  " + model.InputValues);
                    Console.WriteLine("Output values: " + model.OutputValues);
                    Console.WriteLine("\nAggregate attributes and values:");
                    for (int i = 0; i < model.Aggregate.Count; i++)
                    {
                        Attribute a = model.Aggregate[i];

                        // prepend the name length with indents
                        string name = a.Name;
                        int nameLen = name.Length;
                        int nameIndent = 2 * a.Level;

                        // OutputValuesString is indexed by position in the Aggregate list, not in
                        // AllAttributes. Padding reuses maxLen so this table lines up with the
                        // earlier ones.
                        Console.WriteLine(EmptyStr(nameIndent) + name + EmptyStr(maxLen - nameLen - nameIndent) + model.OutputValuesString(i));
                    }
  
                }


            }

            // report exceptions
            catch (Exception ex)
            {
                // Every failure, including a bad model file, is printed and returns 1.
                Console.WriteLine("TestDEXi: Exception: " + ex.Message);
                return 1;
            }

            return 0;
        }

        // dump function
        public static void DumpFunction(Attribute attr)
        {
            Console.Write("\nFunction of " + attr.Name + " depends on:");
            for (int j = 0; j < attr.AttributeCount; j++)
            {
                Attribute subAttr = attr.Attributes[j];
                Console.Write(" " + subAttr.Name);
            }
            Console.WriteLine();

            // For each rule index, IndexToArgs gives one scale index per child attribute.
            // FunctionValue then looks the rule up again from those arguments, and any mismatch
            // with the stored rule is flagged "!error!".
            for (int i = 0; i < attr.RuleCount; i++)
            {
                Rule rule = attr.Rule(i);
                int[] args = attr.IndexToArgs(i);
                Rule functionRule = attr.FunctionValue(args);
                String error = rule == functionRule ? " " : " !error! ";

                Console.Write(i + ": " + args.ToString() + " ");
                Console.Write(rule.Low + ":" + rule.High + error);

                // dump argument values
                for (int j = 0; j < attr.AttributeCount; j++)
                {
                    Attribute subAttr = attr.Attributes[j];
                    // args[j] is a scale index of the j-th child, so args holds one entry per
                    // child.
                    Console.Write(" " + subAttr.ScaleValue(args[j]));
                }

                // rule.Low and rule.High are scale indexes of attr itself and are printed here as
                // the value names of its scale.
                Console.WriteLine(" -> " + attr.ScaleValue(rule.Low) + ":" + attr.ScaleValue(rule.High));
            }
        }

        // dump bounds
        public static void DumpBounds(Attribute attr)
        {
            Console.WriteLine("\nAdmissible bounds of function " + attr.Name);
            // Each rule is shown with its RuleBounds interval in brackets and is marked
            // inconsistent when RuleIsConsistent rejects it against those bounds. A separate
            // whole-function check follows the loop.
            for (int i = 0; i < attr.RuleCount; i++)
            {
                Rule rule = attr.Rule(i);
                Rule boundsRule = attr.RuleBounds(i);
                int[] args = attr.IndexToArgs(i);

                Console.Write(i + ": " + args.ToString() + " ");
                Console.Write(rule.Low + ":" + rule.High);
                Console.Write("  [" + boundsRule.Low + ":" + boundsRule.High + "]");
                if (!attr.RuleIsConsistent(i, boundsRule))
                    Console.Write(" inconsistent");
                Console.WriteLine();
            }

            if (!attr.FunctionIsConsistent())
                Console.WriteLine("Warning: function is inconsistent");
            }


        // return empty string of length n
        public static string EmptyStr(int n)
        {
            // new string(' ', n) throws for negative n, so zero or negative padding returns an
            // empty string instead.
            if (n <= 0) return "";
            return new string(' ', n);
        }

    }
}
