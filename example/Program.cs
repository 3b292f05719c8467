/*
 * Command-line client that connects to an application server and logs in. Only if login returns 0
 * does it go on to pick company "01", read the server date and run the SQL given as the fifth
 * argument. It then pushes a "Clientes" data package and reads one back. The arguments are server,
 * port, user, password and SQL, in that order.
 */
using System;
using KNmDesdoBD;

namespace Ejemplo
{
    public class Program
    {
        public static void Main(string[] args)
        {
            KNmDesdo desdo = new KNmDesdo();
            desdo.Set_Appserver(args[0], args[1]);
            object dataOUT;
            string error;
            // Login has to come before the other calls; a nonzero result skips all of them and
            // goes straight to Dispose.
            int resultado = desdo.ProgramLogin(new object[] { args[2], args[3] }, out dataOUT, out error);
            Console.WriteLine("ProgramLogin: " + resultado + " " + string.Join(" ", (object[])dataOUT) + error);
            if (resultado == 0)
            {
                desdo.AsignaEmpresa(new object[] { "01" });
                Console.WriteLine("AsignaEmpresa: 01");
                Console.WriteLine("BuscarFechaServidor: " + desdo.BuscarFechaServidor());
                resultado = desdo.EjecutarSQL(new object[] { args[4] }, out dataOUT, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + string.Join(" | ", (object[])dataOUT) + error);
                int errores;
                object ownerData = null;
                desdo.AS_ApplyUpdates("Clientes", new byte[] { 150, 25, 224, 189, 1 }, 0, out errores, ref ownerData);
                Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");
                int registros;
                object parametros = DBNull.Value;
                // A Count of -1 asks DataSnap for all records. The same SQL text is passed as
                // CommandText, and DBNull.Value stands for no parameters.
                object paquete = desdo.AS_GetRecords("Clientes", -1, out registros, 0, args[4], ref parametros, ref ownerData);
                Console.WriteLine("AS_GetRecords: " + BitConverter.ToString((byte[])paquete));
            }
            desdo.Dispose();
        }
    }
}
