/*
 * Builds an attribute tree from the top-level ATTRIBUTE elements of an XML file, flattens it into
 * lists, and evaluates it from input values. The constructor builds each subtree, then Add walks
 * it parent-first into AllAttributes and Aggregate, then each attribute with no sub-attributes
 * goes into Basic or Linked. Inputs are set only on Basic entries through the setters. Evaluate
 * computes aggregates in dependency order, so their values are read after it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace DEXi
{
    // A model read from an XML model file: its attribute tree, input values and evaluation
    public class Model
    {
        public enum Evaluation { Bottom_up, Random }

        /// <summary>
        /// Parent-first order, so after the single root HIRE its descendants follow depth-first,
        /// and a name can appear twice.
        /// </summary>
        public List<Attribute> AllAttributes { get; } = new List<Attribute>();
        public List<Attribute> Basic { get; } = new List<Attribute>();
        public List<Attribute> Aggregate { get; } = new List<Attribute>();
        public List<Attribute> Linked { get; } = new List<Attribute>();
        Random random = new Random();

        public Model(string fileName)
        {
            foreach (XElement e in XElement.Load(fileName).Elements("ATTRIBUTE"))
                Add(new Attribute(e, 0));
            // a basic attribute named as an aggregate or an earlier basic attribute is linked to it
            foreach (Attribute a in AllAttributes)
            {
                if (a.AttributeCount > 0) continue;
                // Basic is filled by this same loop, so only basic attributes met earlier in
                // AllAttributes can be found; the first attribute with a given name stays an input
                // and later ones copy its value.
                a.Link = Aggregate.Find(g => g.Name == a.Name) ?? Basic.Find(b => b.Name == a.Name);
                (a.Link == null ? Basic : Linked).Add(a);
            }
        }

        // adds an attribute before its sub-attributes
        void Add(Attribute a)
        {
            AllAttributes.Add(a);
            if (a.AttributeCount > 0) Aggregate.Add(a);
            foreach (Attribute s in a.Attributes)
                Add(s);
        }

        public string AttributesToString(List<Attribute> list)
        {
            return string.Join(", ", list.Select(a => a.Name));
        }

        public void ClearInputValues()
        {
            foreach (Attribute a in Basic)
                a.Value = null;
        }

        // add: adds the value to the input's current value; else replaces it
        public void SetInputValue(int index, int valueIndex, double membership, bool add)
        {
            Attribute a = Basic[index];
            // With add, an undefined input still gets a fresh all-zero array, so the first added
            // membership starts a new set.
            if (!add || a.Value == null) a.Value = new double[a.ScaleSize];
            a.Value[valueIndex] = membership;
        }

        // text: ';'-separated name=value entries
        public void SetInputValuesByNames(string text)
        {
            // Entries apply one by one, so on a thrown error earlier entries are already set;
            // inputs not named keep their current values, and a repeated name ends with its last
            // entry.
            foreach (string entry in text.Split(';'))
            {
                string s = entry.Trim();
                if (s == "") continue;
                int eq = s.IndexOf('=');
                if (eq < 0) throw new Exception("Missing '=' in \"" + s + "\"");
                string name = s.Substring(0, eq).Trim(), value = s.Substring(eq + 1).Trim();
                // Names and values are matched exactly and case-sensitively, only among unlinked
                // basic attributes.
                int i = Basic.FindIndex(a => a.Name == name);
                if (i < 0) throw new Exception("Unknown attribute \"" + name + "\"");
                int j = Basic[i].Scale.IndexOf(value);
                if (j < 0) throw new Exception("Unknown value \"" + value + "\" of attribute " + name);
                // Replaces the whole value, so the input becomes a single value with membership 1.
                SetInputValue(i, j, 1.0, false);
            }
        }

        // Evaluates each aggregate once all it depends on (sub-attributes, link targets) is evaluated
        public void Evaluate(Evaluation order, bool expandUndefined)
        {
            List<Attribute> todo = new List<Attribute>(Aggregate);
            while (todo.Count > 0)
            {
                // An aggregate is ready when no sub-attribute, nor the aggregate a linked
                // sub-attribute copies, is still waiting; for the root HIRE over FIT and a linked
                // SKILLS, HIRE waits until both FIT and the aggregate SKILLS are done.
                List<Attribute> ready = todo.FindAll(g => g.Attributes.TrueForAll(s => !todo.Contains(s.Link ?? s)));
                // Bottom_up takes the first ready aggregate in list order, while Random draws one
                // of them, so order varies between runs but dependencies still hold.
                Attribute a = ready[order == Evaluation.Random ? random.Next(ready.Count) : 0];
                a.Evaluate(expandUndefined);
                todo.Remove(a);
            }
        }

        public string InputValues { get { return ValuesString(Basic); } }
        public string OutputValues { get { return ValuesString(Aggregate); } }

        /// <summary>
        /// i indexes Aggregate in its parent-first order, so in the sample 1 is FIT.
        /// </summary>
        public string OutputValuesString(int i)
        {
            return Aggregate[i].ValueString();
        }

        static string ValuesString(List<Attribute> list)
        {
            return string.Join(";", list.Select(a => a.Name + "=" + a.ValueString()));
        }
    }
}
