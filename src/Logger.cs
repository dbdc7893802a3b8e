/*
 * Collects log lines in memory, each prefixed with the current long time string and " : ". compile
 * writes them all to log.txt in the working directory, replacing any existing file. The list is
 * never cleared, so each compile rewrites every line added so far.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SolnoVo
{
    static class Logger
    {
        static List<String> data = new List<String>();

        public static void add(String text)
        {
            text = DateTime.Now.ToLongTimeString() + " : " + text;
            data.Add(text);
        }

        public static void compile()
        {
            StreamWriter sw = new StreamWriter(new FileStream("log.txt", FileMode.Create, FileAccess.Write));
            foreach (String text in data)
            {
                sw.WriteLine(text);
            }
            sw.Close();
        }
    }
}
