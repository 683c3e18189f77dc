/*
 * Drives KSlCalif from the console as a VB6 caller would: connect, log in, read the server date,
 * run one SQL text, print each code, result and error, then dispose.
 */
using System;
using KSlCalifBD;

namespace KSlCalifEjemplo
{
    // Lo que hace un programa VB6 con KSlCalif: uso SERVER SERVICE USER SQL
    class Program
    {
        static void Main(string[] args)
        {
            var calif = new KSlCalif();
            calif.Set_Appserver(args[0], args[1]);
            object dataOut;
            string error;
            // A nonzero code is only printed, so the SQL still runs after a failed login.
            int r = calif.ProgramLogin(new object[] { args[2] }, out dataOut, out error);
            Console.WriteLine("ProgramLogin: " + r + " " + error);
            Console.WriteLine("BuscarFechaServidor: " + calif.BuscarFechaServidor());
            r = calif.EjecutarSQL(new object[] { args[3] }, out dataOut, out error);
            Console.WriteLine("EjecutarSQL: " + r + " " + string.Join(" | ", (object[])dataOut) + " " + error);
            calif.Dispose();
        }
    }
}
