// Stand-in for the Kactus application server: answers IKNmFaparWCF from what each call sends.
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KactusDiscovery;
using KNmFaparBD.ServiceReference;

namespace KNmFaparWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorKNmFapar : IKNmFaparWCF
    {
        static readonly ConcurrentDictionary<string, object> proveedores = new ConcurrentDictionary<string, object>();
        string g_usuario;
        string g_empresa;

        public static ServiceHost Abrir(int pPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServidorKNmFapar));
            ServiceWrapper<IKNmFaparWCF>.AplicarTiposConocidos(host.AddServiceEndpoint(typeof(IKNmFaparWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + pPuerto + "/KNmFaparWCF"));
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            int puerto = args.Length > 0 ? int.Parse(args[0]) : 8523;
            Abrir(puerto);
            Console.WriteLine("Escuchando en net.tcp://localhost:" + puerto + "/KNmFaparWCF");
            Thread.Sleep(Timeout.Infinite);
        }

        static void Registrar(string pStLlamada, params object[] pDatos)
        {
            Console.WriteLine(pStLlamada + "(" + string.Join(", ", pDatos.Select(Texto)) + ")");
        }

        static string Texto(object pDato)
        {
            object[] arreglo = pDato as object[];
            return arreglo == null ? Convert.ToString(pDato) : "[" + string.Join(", ", arreglo.Select(Texto)) + "]";
        }

        static object Datos(string pProvider)
        {
            object data;
            if (!proveedores.TryGetValue(pProvider, out data))
                throw new FaultException("El proveedor " + pProvider + " no tiene datos");
            return data;
        }

        object[] Respuesta(object[] pDataIN)
        {
            return new object[] { g_usuario, g_empresa }.Concat(pDataIN).ToArray();
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            proveedores[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Count;
            return Datos(ProviderName);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return Data;
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            return null;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Row;
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN);
            pDataOUT = new object[0];
            pStError = "";
            if (string.IsNullOrEmpty(Convert.ToString(pDataIN[0])))
            {
                pStError = "Debe indicar el usuario";
                return 1;
            }
            g_usuario = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { g_usuario };
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            pDataOUT = Respuesta(pDataIN);
            return 0;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(programa + ".exe")).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
            g_empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            pDataOUT = Respuesta(pDataIN);
            pStError = "";
            return 0;
        }
    }
}
