/*
 * Command-line example of the client: connects to the server given by args[0] and args[1] and logs
 * in with args[2] and args[3]. A nonzero login status prints the error and stops; otherwise it
 * prints the server date and runs the SQL in args[4].
 */
using System;
using KNmFaparBD;

namespace Cliente
{
    class Cliente
    {
        static void Main(string[] args)
        {
            // The using block disposes the client on every exit, including the early return after
            // a failed login.
            using (KNmFapar servidor = new KNmFapar())
            {
                Object datosSalida;
                string error;
                servidor.Set_Appserver(args[0], args[1]);
                int estado = servidor.ProgramLogin(new Object[] { args[2], args[3] }, out datosSalida, out error);
                Console.WriteLine("ProgramLogin: " + estado);
                if (estado != 0)
                {
                    Console.WriteLine(error);
                    return;
                }
                Console.WriteLine("BuscarFechaServidor: " + servidor.BuscarFechaServidor());
                estado = servidor.EjecutarSQL(new Object[] { args[4] }, out datosSalida, out error);
                Console.WriteLine("EjecutarSQL: " + estado + " " + string.Join(", ", (Object[])datosSalida));
            }
        }
    }
}
