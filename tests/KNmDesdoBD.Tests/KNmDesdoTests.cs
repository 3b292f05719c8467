/*
 * Integration tests that host the server in-process on a free loopback port and drive a KNmDesdo
 * client against it. xUnit builds a new instance for each test, so each test gets its own host,
 * client and session, and Dispose tears them down. Most tests log in first, because the hosted
 * server rejects every call except ProgramLogin until a user is set. Restarting the host drops the
 * session, and later tests use this to check how the client logs in again or reports failures as
 * COMException.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KNmDesdoWCF;
using Xunit;

namespace KNmDesdoBD.Tests
{
    public class KNmDesdoTests : IDisposable
    {
        private string g_puerto;
        private ServiceHost g_host;
        private KNmDesdo g_desdo = new KNmDesdo();
        private byte[] g_paquete = new byte[] { 150, 25, 224, 189, 1 };

        public KNmDesdoTests()
        {
            // Binding port 0 makes the OS pick an unused port. The listener is stopped at once so
            // that Hospedar can bind that port, and the same number is kept for restarts.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            g_puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            g_host = Program.Hospedar(g_puerto);
            g_desdo.Set_Appserver("localhost", g_puerto);
        }

        public void Dispose()
        {
            g_desdo.Dispose();
            g_host.Abort();
        }

        private object[] Ingresar(string pStUsuario)
        {
            object dataOUT;
            string error;
            Assert.Equal(0, g_desdo.ProgramLogin(new object[] { pStUsuario, "clave" }, out dataOUT, out error));
            return (object[])dataOUT;
        }

        /// <summary>
        /// Restarting on the same port keeps the client's address valid but drops every session, so
        /// the server forgets the login and the company.
        /// </summary>
        private void ReiniciarServidor()
        {
            g_host.Abort();
            g_host = Program.Hospedar(g_puerto);
        }

        [Fact]
        public void ProgramLoginDevuelveLaRespuestaDelServidor()
        {
            object dataOUT;
            string error;
            // A user of a single space is blank after Trim, so the server returns 1 with its
            // message.
            Assert.Equal(1, g_desdo.ProgramLogin(new object[] { " ", "clave" }, out dataOUT, out error));
            Assert.Equal("Usuario en blanco: ingrese el usuario", error);
            Assert.Equal(new object[] { "ana" }, Ingresar("ana"));
            // With the host gone, the test expects ProgramLogin to report 1 and a non-empty
            // message instead of throwing.
            g_host.Abort();
            Assert.Equal(1, g_desdo.ProgramLogin(new object[] { "ana", "clave" }, out dataOUT, out error));
            Assert.NotEmpty(error);
        }

        [Fact]
        public void BuscarFechaServidorDevuelveElRelojDelServidor()
        {
            Ingresar("ana");
            DateTime antes = DateTime.Now;
            DateTime fecha = g_desdo.BuscarFechaServidor();
            Assert.InRange(fecha, antes.AddSeconds(-1), DateTime.Now.AddSeconds(1));
        }

        [Fact]
        public void GenericEnviaLosDatosYDevuelveLaRespuesta()
        {
            Ingresar("ana");
            object dataOUT;
            Assert.Equal(2, g_desdo.Generic(new object[] { "a", 5 }, out dataOUT));
            Assert.Equal(new object[] { "a", 5 }, dataOUT);
        }

        [Fact]
        public void EjecutarSQLRespondeConElUsuarioYLaEmpresaAsignada()
        {
            Ingresar("ana");
            g_desdo.AsignaEmpresa(new object[] { "07" });
            object dataOUT;
            string error;
            Assert.Equal(0, g_desdo.EjecutarSQL(new object[] { "SELECT 1" }, out dataOUT, out error));
            Assert.Equal(new object[] { "ana", "07", "SELECT 1" }, dataOUT);
        }

        [Fact]
        public void BuscarPathProgramaArregloDevuelveUnPathPorPrograma()
        {
            Ingresar("ana");
            object dataOUT;
            g_desdo.BuscarPathProgramaArreglo(new object[] { "NM01", "NM02" }, "x=1", "A", "ana", out dataOUT);
            Assert.Equal(new object[] { "A/ana/NM01?x=1", "A/ana/NM02?x=1" }, dataOUT);
        }

        [Fact]
        public void ActualizarSalidasLlegaAlServidorYGenerarRMTDevuelveSuNumero()
        {
            Ingresar("ana");
            TextWriter consola = Console.Out;
            StringWriter salida = new StringWriter();
            // ActualizarSalidas returns nothing, so the test captures the console line that the
            // in-process server writes for each call. The original writer is restored before the
            // assert.
            Console.SetOut(salida);
            g_desdo.ActualizarSalidas("NM01");
            Console.SetOut(consola);
            Assert.Contains("ActualizarSalidas NM01", salida.ToString());
            Assert.Equal(3, g_desdo.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void DataSnapEscribeYLee()
        {
            Ingresar("ana");
            int errores;
            int registros;
            object ownerData = "x";
            object parametros = new object[] { "a", "b" };
            // The server returns null here; the test expects the client to hand it back as
            // DBNull.Value.
            Assert.Equal(DBNull.Value, g_desdo.AS_ApplyUpdates("Clientes", g_paquete, 0, out errores, ref ownerData));
            Assert.Equal("Clientes", g_desdo.AS_GetProviderNames());
            Assert.Equal("Clientes(x)", g_desdo.AS_GetParams("Clientes", ref ownerData));
            // GetRecords returns the package stored by ApplyUpdates and sets OwnerData to the
            // command text with its parameters, giving "SELECT(a,b)".
            Assert.Equal(g_paquete, g_desdo.AS_GetRecords("Clientes", 10, out registros, 0, "SELECT", ref parametros, ref ownerData));
            Assert.Equal("SELECT(a,b)", ownerData);
            // The test expects Params to come back as an empty string, although it was sent as an
            // array.
            Assert.Equal("", parametros);
            Assert.Equal(g_paquete, g_desdo.AS_RowRequest("Clientes", "fila", 1, ref ownerData));
            Assert.Equal("Clientes(a,b)", g_desdo.AS_DataRequest("Clientes", new object[] { "a", "b" }));
            parametros = 5;
            // A scalar Params of 5 reaches the server, which wraps it in a one-element array,
            // giving "DELETE(5)".
            g_desdo.AS_Execute("Clientes", "DELETE", ref parametros, ref ownerData);
            Assert.Equal("DELETE(5)", ownerData);
        }

        [Fact]
        public void EntradasNulasSeEnvianVacias()
        {
            Ingresar("ana");
            object dataOUT;
            // DBNull input is expected to reach the server as a one-element array holding an empty
            // string, so Generic echoes it and returns 1.
            Assert.Equal(1, g_desdo.Generic(DBNull.Value, out dataOUT));
            Assert.Equal(new object[] { "" }, dataOUT);
            Assert.Equal("Clientes()", g_desdo.AS_DataRequest("Clientes", DBNull.Value));
            int errores;
            int registros;
            object ownerData = null;
            object parametros = DBNull.Value;
            g_desdo.AS_ApplyUpdates("Clientes", g_paquete, 0, out errores, ref ownerData);
            // A null CommandText and DBNull params are expected to arrive as empty values, so the
            // server builds "()".
            g_desdo.AS_GetRecords("Clientes", 10, out registros, 0, null, ref parametros, ref ownerData);
            Assert.Equal("()", ownerData);
            Assert.Equal("", parametros);
        }

        [Fact]
        public void UnaFallaDelServidorLlegaComoCOMException()
        {
            // Nobody has logged in yet, so the server faults the call, and the client is expected
            // to rethrow it as a COMException carrying the fault text.
            COMException ex = Assert.Throws<COMException>(() => g_desdo.BuscarFechaServidor());
            Assert.Contains("Sin sesion iniciada: BuscarFechaServidor rechazado", ex.Message);
        }

        [Fact]
        public void TrasPerderLaSesionEjecutarSQLIngresaDeNuevoYGenericAvisa()
        {
            Ingresar("ana");
            ReiniciarServidor();
            object dataOUT;
            string error;
            // After the restart, EjecutarSQL is expected to log in again with the stored user and
            // succeed. The company comes back empty because the new session never received
            // AsignaEmpresa.
            Assert.Equal(0, g_desdo.EjecutarSQL(new object[] { "SELECT 1" }, out dataOUT, out error));
            Assert.Equal(new object[] { "ana", "", "SELECT 1" }, dataOUT);
            ReiniciarServidor();
            // Generic does not log in again; it is expected to throw with the inactivity-timeout
            // message instead.
            COMException ex = Assert.Throws<COMException>(() => g_desdo.Generic(new object[] { "a" }, out dataOUT));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void UnReingresoFallidoLlegaComoCOMExceptionConElErrorDelServidor()
        {
            object dataOUT;
            string error;
            // The blank login fails with result 1 and is not asserted. The client keeps these
            // credentials, so the re-login after the restart gets the server's blank-user error.
            g_desdo.ProgramLogin(new object[] { "", "clave" }, out dataOUT, out error);
            ReiniciarServidor();
            COMException ex = Assert.Throws<COMException>(() => g_desdo.EjecutarSQL(new object[] { "SELECT 1" }, out dataOUT, out error));
            Assert.Equal("Usuario en blanco: ingrese el usuario", ex.Message);
        }

        [Fact]
        public void DisposeCierraElCanalVivoYElCaido()
        {
            FieldInfo com = typeof(KNmDesdo).GetField("com", BindingFlags.NonPublic | BindingFlags.Instance);
            Ingresar("ana");
            g_desdo.Dispose();
            Assert.Equal(CommunicationState.Closed, ((IClientChannel)com.GetValue(g_desdo)).State);
            g_desdo.Set_Appserver("localhost", g_puerto);
            Ingresar("ana");
            // The restart makes the next call fail, so the second Dispose is checked on a channel
            // whose call has already failed.
            ReiniciarServidor();
            Assert.Throws<COMException>(() => g_desdo.BuscarFechaServidor());
            g_desdo.Dispose();
            Assert.Equal(CommunicationState.Closed, ((IClientChannel)com.GetValue(g_desdo)).State);
        }
    }
}
