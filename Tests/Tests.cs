/*
 * Runs the DEXiEval and TestDEXi programs on the sample model and checks their exit codes and
 * console text, and drives Model directly for evaluation. Expected texts come from the sample's
 * attribute tree, which has the aggregates HIRE, FIT and SKILLS and the inputs ATTITUDE, EDU and
 * EXPER.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using DEXi;
using Xunit;

// one class, so its tests run one at a time while Console is redirected
public class Tests
{
    /// <summary>
    /// The sample model is read from the test output directory.
    /// </summary>
    static readonly string Sample = Path.Combine(AppContext.BaseDirectory, "Hire.dxi");

    // runs a program's Main as a user starts it, returning its exit code and output
    static (int, string) Run(string program, params string[] args)
    {
        // Console output is not restored afterwards, so each run replaces the writer of the run
        // before.
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // The entry point is invoked with one string array argument, and its result is cast to
        // int, the exit code.
        int rc = (int)Assembly.Load(program).EntryPoint.Invoke(null, new object[] { args });
        return (rc, output.ToString());
    }

    [Theory]
    [InlineData("EDU=high; EXPER=high;ATTITUDE=good;", "HIRE=yes;FIT=yes;SKILLS=good")]
    // inputs left out are undefined, not the model's loaded values, and expand to all values
    [InlineData("EDU=none;ATTITUDE=good", "HIRE={no,maybe};FIT={no,yes};SKILLS={poor,fair}")]
    public void DEXiEvalEvaluatesInputs(string inputs, string outputs)
    {
        var (rc, output) = Run("DEXiEval", Sample, inputs);
        Assert.Equal(0, rc);
        // The second SKILLS in the tree has no sub-attributes and shares its name with an
        // aggregate, so it is listed as linked and not as an input.
        Assert.Contains("  Basic: ATTITUDE, EDU, EXPER\n  Aggregate: HIRE, FIT, SKILLS\n  Linked: SKILLS\n", output);
        Assert.Contains("Output values: " + outputs + "\n", output);
    }

    [Theory]
    [InlineData("EDU=high;AGE=old", "Exception: Unknown attribute \"AGE\"")]
    [InlineData("EDU=top", "Exception: Unknown value \"top\" of attribute EDU")]
    [InlineData("EDU", "Exception: Missing '=' in \"EDU\"")]
    public void DEXiEvalReportsBadInputs(string inputs, string message)
    {
        // Each bad entry makes the program stop with code 1 before printing any outputs.
        var (rc, output) = Run("DEXiEval", Sample, inputs);
        Assert.Equal(1, rc);
        Assert.Contains(message + "\n", output);
        Assert.DoesNotContain("Output values", output);
    }

    [Fact]
    public void DEXiEvalReportsBadFileAndArguments()
    {
        var (rc, output) = Run("DEXiEval", "missing.dxi", "EDU=high");
        Assert.Equal(1, rc);
        Assert.Contains("Exception: ", output);
        (rc, output) = Run("DEXiEval", Sample);
        Assert.Equal(1, rc);
        Assert.Contains("Usage: DEXiEval file_name variables", output);
    }

    [Fact]
    public void TestDEXiDumpsModelAndEvaluatesRandomAlternative()
    {
        var (rc, output) = Run("TestDEXi", Sample);
        Assert.Equal(0, rc);
        // SKILLS is listed twice, once as the aggregate and once as the linked attribute.
        Assert.Contains("  AllAttributes: HIRE, FIT, ATTITUDE, SKILLS, SKILLS, EDU, EXPER\n", output);
        Assert.Contains("\n    ATTITUDE Attitude at the interview\n", output);
        Assert.Contains("\n    EDU      none;basic;high\n", output);
        Assert.Contains("Root attribute HIRE has 2 attribute(s):\n  Attribute 0=FIT\n  Attribute 1=SKILLS\n", output);
        Assert.Contains("\n2: System.Int32[] 1:1  no good -> maybe:maybe\n", output);
        Assert.Contains("\n4: System.Int32[] 1:1  [0:2]\n", output);
        Assert.DoesNotContain("!error!", output);
        Assert.DoesNotContain("inconsistent", output);
        // the random alternative's outputs are those of a bottom-up evaluation of its inputs
        string[] lines = output.Split('\n');
        Model m = new Model(Sample);
        // Skips the 15 characters of "Input values:  " to feed the printed inputs back in as
        // name=value text.
        m.SetInputValuesByNames(lines.Single(l => l.StartsWith("Input values:  ")).Substring(15));
        m.Evaluate(Model.Evaluation.Bottom_up, true);
        // This overload checks for an exact line among the lines, not a substring.
        Assert.Contains("Output values: " + m.OutputValues, lines);
        Assert.Contains("  FIT        " + m.OutputValuesString(1), lines);
        Assert.Equal(1, Run("TestDEXi").Item1);
        Assert.Equal(1, Run("TestDEXi", "missing.dxi").Item1);
    }

    [Fact]
    public void TestDEXiFlagsInconsistentRules()
    {
        string file = Path.GetTempFileName();
        // Raises rule 2 to value 2 and lowers rule 5 to 1 in one function, breaking monotonicity
        // in two places.
        File.WriteAllText(file, File.ReadAllText(Sample).Replace("<LOW>001012</LOW>", "<LOW>002011</LOW>"));
        string output = Run("TestDEXi", file).Item2;
        File.Delete(file);
        Assert.Contains("\n2: System.Int32[] 2:2  [0:1] inconsistent\n", output);
        Assert.Contains("\n4: System.Int32[] 1:1  [0:1]\n", output);
        // Rule 5 is the last combination, at or above every other, so its low bound is the largest
        // Low, 2 from the edited rule 2, while its own value is now 1.
        Assert.Contains("\n5: System.Int32[] 1:1  [2:2] inconsistent\nWarning: function is inconsistent\n", output);
    }

    [Fact]
    public void EvaluationKeepsMembershipsAndUndefined()
    {
        Model m = new Model(Sample);
        Assert.Equal("ATTITUDE=good;EDU=basic;EXPER=low", m.InputValues);
        m.ClearInputValues();
        // EXPER is undefined after clearing, so adding still starts a fresh array, and the next
        // call replaces it with value 1 alone.
        m.SetInputValue(2, 0, 1.0, true);
        m.SetInputValue(2, 1, 1.0, false);
        m.SetInputValue(1, 1, 0.5, true);
        m.SetInputValue(1, 2, 0.3, true);
        // Without expanding, the undefined ATTITUDE leaves FIT and HIRE undefined, while SKILLS
        // gets min(0.5,1)=0.5 and min(0.3,1)=0.3 per rule, each of its values keeping the largest,
        // here 0.5 for both.
        m.Evaluate(Model.Evaluation.Random, false);
        Assert.Equal("ATTITUDE=undefined;EDU={basic/0.5,high/0.3};EXPER=high", m.InputValues);
        Assert.Equal("HIRE=undefined;FIT=undefined;SKILLS={fair/0.5,good/0.5}", m.OutputValues);
    }
}
