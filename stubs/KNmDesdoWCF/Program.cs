// Plain stand-in for the Kactus application server: hosts IKNmDesdoWCF over net.tcp, one instance per session.
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading;
using KNmDesdoBD.ServiceReference;

namespace KNmDesdoWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKNmDesdo : IKNmDesdoWCF
    {
        private string g_usuario;
        private string g_empresa = "";
        private Dictionary<string, object> g_paquetes = new Dictionary<string, object>();

        private void Registrar(string pStLlamada)
        {
            Console.WriteLine(pStLlamada);
            if (g_usuario == null)
            {
                throw new FaultException("Sin sesion iniciada: " + pStLlamada + " rechazado");
            }
        }

        private static string Comando(string pStTexto, object[] pParams)
        {
            return pStTexto.Trim() + "(" + string.Join(",", pParams) + ")";
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates " + ProviderName);
            g_paquetes[ProviderName] = Delta;
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords " + ProviderName);
            OwnerData = Comando(CommandText, Params);
            RecsOut = Count;
            return g_paquetes[ProviderName];
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest " + ProviderName);
            return Comando(ProviderName, Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            return string.Join(",", g_paquetes.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams " + ProviderName);
            return Comando(ProviderName, new object[] { OwnerData });
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest " + ProviderName);
            return g_paquetes[ProviderName];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute " + ProviderName);
            OwnerData = Comando(CommandText, new object[] { Params });
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string usuario = Convert.ToString(pDataIN[0]);
            Console.WriteLine("ProgramLogin " + usuario);
            if (usuario.Trim() == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario en blanco: ingrese el usuario";
                return 1;
            }
            g_usuario = usuario;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic " + pDataIN.Length);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo " + pArrPrograma.Length);
            pDataOUT = new object[pArrPrograma.Length];
            for (int i = 0; i < pArrPrograma.Length; i++)
            {
                pDataOUT[i] = pStTipUsua + "/" + pStCodUsua + "/" + pArrPrograma[i] + "?" + pStParams;
            }
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT " + pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa " + pDataIN[0]);
            g_empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sql = Convert.ToString(pDataIN[0]);
            Registrar("EjecutarSQL " + sql);
            if (sql.Trim() == "")
            {
                pDataOUT = new object[0];
                pStError = "Texto SQL en blanco";
                return 1;
            }
            pDataOUT = new object[] { g_usuario, g_empresa, sql };
            pStError = "";
            return 0;
        }
    }

    public class Program
    {
        public static ServiceHost Hospedar(string pStPuerto)
        {
            ServiceHost host = new ServiceHost(typeof(ServicioKNmDesdo));
            host.AddServiceEndpoint(typeof(IKNmDesdoWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + pStPuerto + "/KNmDesdoWCF");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Hospedar(args[0]);
            Console.WriteLine("KNmDesdoWCF escuchando en el puerto " + args[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
