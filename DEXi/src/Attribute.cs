using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace DEXi
{
    // A node of the model tree: a basic attribute, or an aggregate with a function of its sub-attributes
    public class Attribute
    {
        public string Name { get; }
        public string Description { get; }
        public int Level { get; }
        public List<Attribute> Attributes { get; } = new List<Attribute>();
        internal List<string> Scale = new List<string>();
        List<Rule> rules = new List<Rule>();
        internal Attribute Link;    // attribute a linked one takes its value from
        internal double[] Value;    // membership of each scale value; null when undefined

        // Reads an ATTRIBUTE element and, recursively, its sub-attributes
        internal Attribute(XElement e, int level)
        {
            Name = (string)e.Element("NAME");
            Description = (string)e.Element("DESCRIPTION") ?? "";
            Level = level;
            foreach (XElement v in e.Elements("SCALE").Elements("SCALEVALUE"))
                Scale.Add((string)v.Element("NAME"));
            // one character a rule; without HIGH a rule is a single value
            string low = (string)e.Element("FUNCTION")?.Element("LOW") ?? "";
            string high = (string)e.Element("FUNCTION")?.Element("HIGH") ?? low;
            for (int i = 0; i < low.Length; i++)
                rules.Add(new Rule(low[i] - '0', high[i] - '0'));
            foreach (XElement a in e.Elements("ATTRIBUTE"))
                Attributes.Add(new Attribute(a, level + 1));
            int option;
            if (AttributeCount == 0 && int.TryParse((string)e.Element("OPTION"), out option) && option >= 0 && option < ScaleSize)
            {
                Value = new double[ScaleSize];
                Value[option] = 1;
            }
        }

        public int AttributeCount { get { return Attributes.Count; } }
        public int ScaleSize { get { return Scale.Count; } }
        public int RuleCount { get { return rules.Count; } }

        public string ScaleValue(int j)
        {
            return Scale[j];
        }

        public Rule Rule(int i)
        {
            return rules[i];
        }

        // Value indexes of the sub-attributes for rule i; the last one varies fastest
        public int[] IndexToArgs(int i)
        {
            int[] args = new int[AttributeCount];
            for (int k = AttributeCount - 1; k >= 0; k--)
            {
                args[k] = i % Attributes[k].ScaleSize;
                i /= Attributes[k].ScaleSize;
            }
            return args;
        }

        public Rule FunctionValue(int[] args)
        {
            int i = 0;
            for (int k = 0; k < AttributeCount; k++)
                i = i * Attributes[k].ScaleSize + args[k];
            return rules[i];
        }

        // Bounds that monotonicity puts on rule i from the rules below and above it
        public Rule RuleBounds(int i)
        {
            int[] args = IndexToArgs(i);
            int low = 0, high = ScaleSize - 1;
            for (int j = 0; j < RuleCount; j++)
            {
                if (j == i) continue;
                int[] other = IndexToArgs(j);
                if (other.Zip(args, (x, y) => x <= y).All(b => b)) low = Math.Max(low, rules[j].Low);
                if (other.Zip(args, (x, y) => x >= y).All(b => b)) high = Math.Min(high, rules[j].High);
            }
            return new Rule(low, high);
        }

        public bool RuleIsConsistent(int i, Rule bounds)
        {
            return bounds.Low <= rules[i].Low && rules[i].High <= bounds.High;
        }

        public bool FunctionIsConsistent()
        {
            for (int i = 0; i < RuleCount; i++)
                if (!RuleIsConsistent(i, RuleBounds(i))) return false;
            return true;
        }

        // Computes this aggregate's value from the values of its sub-attributes
        internal void Evaluate(bool expandUndefined)
        {
            Value = null;
            double[][] values = new double[AttributeCount][];
            for (int k = 0; k < AttributeCount; k++)
            {
                Attribute a = Attributes[k];
                if (a.Link != null) a.Value = a.Link.Value;
                values[k] = a.Value ?? (expandUndefined ? Enumerable.Repeat(1.0, a.ScaleSize).ToArray() : null);
                if (values[k] == null) return;
            }
            // each combination gives its rule's values with its smallest membership; each value keeps its largest
            Value = new double[ScaleSize];
            for (int i = 0; i < RuleCount; i++)
            {
                int[] args = IndexToArgs(i);
                double m = 1;
                for (int k = 0; k < AttributeCount; k++)
                    m = Math.Min(m, values[k][args[k]]);
                for (int j = rules[i].Low; j <= rules[i].High; j++)
                    Value[j] = Math.Max(Value[j], m);
            }
        }

        // A single value as its name, a set as {a,b/0.5}, else undefined
        internal string ValueString()
        {
            if (Value == null) return "undefined";
            List<string> names = new List<string>();
            for (int j = 0; j < ScaleSize; j++)
                if (Value[j] > 0)
                    names.Add(Scale[j] + (Value[j] == 1 ? "" : "/" + Value[j].ToString(CultureInfo.InvariantCulture)));
            if (names.Count == 1 && Value.Max() == 1) return names[0];
            return "{" + string.Join(",", names) + "}";
        }
    }
}
