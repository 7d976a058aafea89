/*
 * Runs the KNmFapar client against ServidorKNmFapar hosted in the same process, checking how the
 * client sends data and maps replies, faults and lost connections. The constructor picks a free
 * loopback port, opens the host there, points the client at it and logs in as "usuario". Dispose
 * closes the client and then aborts the host. Reiniciar restarts the host on the same port to
 * simulate a lost connection. Provider data survives the restart because the host keeps it in a
 * static dictionary in this process, while per-session user and company do not.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmFaparWCF;
using Xunit;

namespace KNmFaparBD.Tests
{
    public class KNmFaparTests : IDisposable
    {
        readonly int puerto;
        ServiceHost host;
        readonly KNmFapar servidor = new KNmFapar();
        Object datosSalida;
        string error;
        /// <summary>
        /// Passed by ref to the MIDAS-style calls and starts as null.
        /// </summary>
        Object ownerData;

        public KNmFaparTests()
        {
            // Binding port 0 lets the OS choose a free port, and the listener is stopped at once
            // so that ServiceHost can take that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port;
            libre.Stop();
            host = ServidorKNmFapar.Abrir(puerto);
            servidor.Set_Appserver("localhost", puerto.ToString());
            // Logging in here puts "usuario" in the server session, and EjecutarSQL and Generic
            // then place it first in their replies.
            servidor.ProgramLogin(new Object[] { "usuario", "clave" }, out datosSalida, out error);
        }

        public void Dispose()
        {
            servidor.Dispose();
            // Abort, unlike Close, drops the host without waiting for open sessions to finish.
            host.Abort();
        }

        void Reiniciar()
        {
            // The client's session on the closed host is gone, which the reconnection and timeout
            // tests rely on.
            host.Close();
            host = ServidorKNmFapar.Abrir(puerto);
        }

        Object LeerRegistros(string pProvider)
        {
            int cantidad;
            // DBNull.Value is passed as an empty Params value.
            Object parametros = DBNull.Value;
            Object data = servidor.AS_GetRecords(pProvider, 5, out cantidad, 0, null, ref parametros, ref ownerData);
            // The server copies Count into RecsOut, so asking for 5 must report 5.
            Assert.Equal(5, cantidad);
            return data;
        }

        [Fact]
        public void ProgramLogin_DevuelveElUsuarioOElError()
        {
            Assert.Equal(0, servidor.ProgramLogin(new Object[] { "usuario", "clave" }, out datosSalida, out error));
            Assert.Equal(new Object[] { "usuario" }, datosSalida);
            // An empty user makes the server set the error and return 1 before it stores anything.
            Assert.Equal(1, servidor.ProgramLogin(new Object[] { "", "clave" }, out datosSalida, out error));
            Assert.Equal("Debe indicar el usuario", error);
        }

        [Fact]
        public void EjecutarSQL_DevuelveUsuarioEmpresaYSentencia()
        {
            servidor.AsignaEmpresa(new Object[] { "EMP01" });
            Assert.Equal(0, servidor.EjecutarSQL(new Object[] { "SELECT 1" }, out datosSalida, out error));
            // The server prepends session user and company, so "usuario" and "EMP01" are followed
            // by "SELECT 1".
            Assert.Equal(new Object[] { "usuario", "EMP01", "SELECT 1" }, datosSalida);
        }

        [Fact]
        public void Generic_DevuelveUsuarioEmpresaYDatos_ConDBNullEnviaCadenaVacia()
        {
            servidor.AsignaEmpresa(new Object[] { "EMP02" });
            Assert.Equal(0, servidor.Generic(new Object[] { "accion", 7 }, out datosSalida));
            Assert.Equal(new Object[] { "usuario", "EMP02", "accion", 7 }, datosSalida);
            // DBNull sent as data is expected to arrive as a one-element array holding "", so the
            // reply ends in one empty string.
            servidor.Generic(DBNull.Value, out datosSalida);
            Assert.Equal(new Object[] { "usuario", "EMP02", "" }, datosSalida);
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaHoraDelServidor()
        {
            // Client and host share one clock, so a one-minute window absorbs the call time.
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void LlamadasSinRespuesta_LleganAlServidor()
        {
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            // The in-process host logs every call to the console, so redirecting it captures what
            // reached the server, and the finally block restores it even if a call throws.
            Console.SetOut(salida);
            try
            {
                servidor.ActualizarSalidas("NMFAPAR");
                Object parametros = "p1";
                servidor.AS_Execute("proveedorEjecutar", "UPDATE t", ref parametros, ref ownerData);
                Assert.Null(servidor.AS_GetParams("proveedorParametros", ref ownerData));
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("ActualizarSalidas(NMFAPAR)", salida.ToString());
            // "p1" prints as is, while the null OwnerData prints as empty text through
            // Convert.ToString, which leaves the trailing ", )".
            Assert.Contains("AS_Execute(proveedorEjecutar, UPDATE t, p1, )", salida.ToString());
            Assert.Contains("AS_GetParams(proveedorParametros, )", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveLosEjecutables()
        {
            servidor.BuscarPathProgramaArreglo(new Object[] { "NmFapar", "NmNomin" }, "", "A", "usuario", out datosSalida);
            Assert.Equal(new Object[] { "NmFapar.exe", "NmNomin.exe" }, datosSalida);
        }

        [Fact]
        public void GenerarRMT_DevuelveCuantosDatosEnvio()
        {
            // The server returns the length of the array it receives: 3 items give 3.
            Assert.Equal(3, servidor.GenerarRMT(new Object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AS_ApplyUpdates_GuardaLoQueLeeAS_GetRecords()
        {
            int errores;
            // The server returns null, which the client is expected to surface as DBNull.Value,
            // and it stores "fila1" as that provider's data for AS_GetRecords.
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("proveedorDatos", "fila1", 0, out errores, ref ownerData));
            Assert.Equal(0, errores);
            Assert.Equal("fila1", LeerRegistros("proveedorDatos"));
            // Provider names come back as one comma-joined string.
            Assert.Contains("proveedorDatos", ((string)servidor.AS_GetProviderNames()).Split(','));
        }

        [Fact]
        public void AS_RowRequestYAS_DataRequest_DevuelvenLoEnviado()
        {
            Assert.Equal("fila", servidor.AS_RowRequest("proveedorFila", "fila", 1, ref ownerData));
            // DBNull.Value is expected to reach the server as a one-element array holding "",
            // which AS_DataRequest echoes back.
            Assert.Equal(new Object[] { "" }, servidor.AS_DataRequest("proveedorFila", DBNull.Value));
        }

        [Fact]
        public void FaultDelServidor_LlegaComoCOMException()
        {
            // No data was ever stored for this provider, so the server throws a FaultException,
            // and the test expects its message unchanged inside a COMException.
            COMException excepcion = Assert.Throws<COMException>(() => LeerRegistros("proveedorSinDatos"));
            Assert.Equal("El proveedor proveedorSinDatos no tiene datos", excepcion.Message);
        }

        [Fact]
        public void ConexionPerdida_SeReconectaOLlegaComoCOMException()
        {
            int errores;
            servidor.AS_ApplyUpdates("proveedorReconexion", "fila2", 0, out errores, ref ownerData);
            Reiniciar();
            // After the first restart the read is expected to succeed and still find "fila2".
            Assert.Equal("fila2", LeerRegistros("proveedorReconexion"));
            Reiniciar();
            // After a second restart the call is expected to fail with a COMException carrying the
            // inactivity message instead of reconnecting.
            COMException excepcion = Assert.Throws<COMException>(() => servidor.Generic(new Object[] { "x" }, out datosSalida));
            Assert.Contains("El tiempo de inactividad ha sido superado", excepcion.Message);
        }

        [Fact]
        public void TiempoAgotado_NoReenviaLasEscrituras()
        {
            int errores;
            Reiniciar();
            // A write issued after a restart is expected to fail with a COMException naming
            // TimeoutException.
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => servidor.EjecutarSQL(new Object[] { "UPDATE t" }, out datosSalida, out error)).Message);
            // Repeating the setup gives the second write a live, logged-in connection before the
            // next restart.
            servidor.Set_Appserver("localhost", puerto.ToString());
            servidor.ProgramLogin(new Object[] { "usuario", "clave" }, out datosSalida, out error);
            Reiniciar();
            Assert.Contains("TimeoutException", Assert.Throws<COMException>(() => servidor.AS_ApplyUpdates("proveedorTiempo", "fila3", 0, out errores, ref ownerData)).Message);
        }

        [Fact]
        public void Dispose_CierraElCanal()
        {
            servidor.Dispose();
            // Once the client is disposed, calls are expected to fail with a COMException naming
            // ObjectDisposedException.
            COMException excepcion = Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", excepcion.Message);
        }
    }
}
