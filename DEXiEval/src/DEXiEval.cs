/*
 * Loads a DEXi model from the file named in the first argument and prints its basic, aggregate and
 * linked attributes. It then sets inputs from the second argument, evaluates bottom-up and prints
 * the output values. Exit code 0 means success; 1 covers a wrong argument count or any exception.
 */
using System;
using DEXi;

namespace DEXiEval
{
    class DEXiEval
    {
        static int Main(string[] args)
        {
            // The name=value list must arrive as a single argument, so any count other than two
            // prints usage and stops before the file is read.
            if (args.Length != 2)
            {
                Console.WriteLine("DEXiEval (.NET): Invalid input arguments");
                Console.WriteLine("Usage: DEXiEval file_name variables");
                Console.WriteLine("Variables should contain a \";\"-separated list of name=value pairs");
                return 1;
            }

            string modelFileName = args[0];
            string inputString = args[1];

            Console.WriteLine("DEXi.Eval (.NET): " + modelFileName + " " + inputString);

            try
            {
                Model m = new Model(modelFileName);

                Console.WriteLine("\nAttributes:");
                Console.WriteLine("  Basic: " + m.AttributesToString(m.Basic));
                Console.WriteLine("  Aggregate: " + m.AttributesToString(m.Aggregate));
                Console.WriteLine("  Linked: " + m.AttributesToString(m.Linked));

                Console.WriteLine("\nDEXi evaluation results:");
                // Clearing comes before setting, so the parsed pairs are the last inputs written
                // before Evaluate runs.
                m.ClearInputValues();
                m.SetInputValuesByNames(inputString);
                m.Evaluate(Model.Evaluation.Bottom_up, true);
                Console.WriteLine("Output values: " + m.OutputValues);

                return 0;
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e.Message);
                // A failed load or evaluation yields 1, like a wrong argument count.
                return 1;
            }

        }
    }
}
