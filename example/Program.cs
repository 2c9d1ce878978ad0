using CommonDP;
using System;
using System.Data;

namespace Example
{
    /// <summary>
    /// Runs the SQL given as the first argument through clsOLEDB.DbExcute and prints the rows.
    /// </summary>
    public class clsProgram
    {
        public static void Main(string[] args)
        {
            DataTable dtResult = clsOLEDB.DbExcute(args[0]);
            foreach (DataRow oRow in dtResult.Rows)
            {
                Console.WriteLine(string.Join("\t", oRow.ItemArray));
            }
        }
    }
}
