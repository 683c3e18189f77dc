/*
 * Runs KSlCalif against the ServicioKSlCalif host opened in this process and checks what each call
 * gives back once it has crossed the net.tcp channel. The Servidor fixture is opened once for the
 * class. Each test builds its own clients through SinLogin or Conectado, so per-session server
 * state (user, company, provider names) starts empty for each client. The server mostly echoes or
 * joins its inputs, so each expected value traces how the client packs arguments and unpacks
 * results, including DBNull, null and server faults.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using KSlCalifWCF;
using Xunit;

namespace KSlCalifBD.Tests
{
    // El stand-in del servidor, abierto en este proceso con el mismo código que usa su Main
    public class Servidor : IDisposable
    {
        /// <summary>
        /// Not the 8523 default of the server's Main; the reconnect test takes 8525 for a host of
        /// its own.
        /// </summary>
        public const int Puerto = 8524;
        private readonly ServiceHost host = ServicioKSlCalif.Abrir(Puerto);

        public void Dispose()
        {
            // Abort drops open sessions at once instead of waiting for them as Close would.
            host.Abort();
        }
    }

    public class KSlCalifTests : IClassFixture<Servidor>
    {
        private static KSlCalif SinLogin(int puerto = Servidor.Puerto)
        {
            var calif = new KSlCalif();
            calif.Set_Appserver("localhost:" + puerto, "KSlCalifWCF");
            return calif;
        }

        private static KSlCalif Conectado(int puerto = Servidor.Puerto)
        {
            var calif = SinLogin(puerto);
            object dataOut;
            string error;
            // Asserted here so any test built on Conectado fails at its start if the login does
            // not return 0.
            Assert.Equal(0, calif.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            return calif;
        }

        [Fact]
        public void ProgramLogin_devuelve_el_usuario_o_el_error_del_servidor()
        {
            var calif = SinLogin();
            object dataOut;
            string error;

            Assert.Equal(0, calif.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
            Assert.Equal(new object[] { "ana" }, (object[])dataOut);

            // An empty user makes the server return 1 with its message, and the client is expected
            // to pass both through unchanged.
            Assert.Equal(1, calif.ProgramLogin(new object[] { "" }, out dataOut, out error));
            Assert.Equal("ProgramLogin: falta el usuario", error);
        }

        [Fact]
        public void Generic_envia_el_arreglo_y_DBNull_como_texto_vacio()
        {
            var calif = Conectado();
            object dataOut;

            Assert.Equal(2, calif.Generic(new object[] { "a", 7 }, out dataOut));
            Assert.Equal(new object[] { "a", 7 }, (object[])dataOut);

            // DBNull is expected to reach the server as a one-element array holding an empty
            // string: the server echoes it and returns its length, 1.
            Assert.Equal(1, calif.Generic(DBNull.Value, out dataOut));
            Assert.Equal(new object[] { "" }, (object[])dataOut);
        }

        [Fact]
        public void BuscarFechaServidor_da_el_reloj_del_servidor()
        {
            var fecha = Conectado().BuscarFechaServidor();

            // The server runs in this process, so its DateTime.Now shares the test's clock; the
            // window allows one minute back.
            Assert.InRange(fecha, DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        [Fact]
        public void ActualizarSalidas_llega_al_servidor()
        {
            var calif = Conectado();
            var salida = Console.Out;
            var log = new StringWriter();
            // The in-process server writes one line per call to Console.Out as operation, user and
            // joined values, so redirecting it captures that line.
            Console.SetOut(log);
            try
            {
                calif.ActualizarSalidas("NM001");
            }
            finally
            {
                // Restored in finally so a failing call does not leave Console.Out redirected for
                // later tests.
                Console.SetOut(salida);
            }

            Assert.Contains("ActualizarSalidas ana NM001", log.ToString());
        }

        [Fact]
        public void AsignaEmpresa_se_ve_en_EjecutarSQL()
        {
            var calif = Conectado();
            object dataOut;
            string error;

            calif.AsignaEmpresa(new object[] { "EMP01" });

            // The server keeps the company per session and puts it ahead of the inputs, giving
            // {EMP01, select 1}; the return is the input count, 1.
            Assert.Equal(1, calif.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
            Assert.Equal(new object[] { "EMP01", "select 1" }, (object[])dataOut);
            Assert.Equal("", error);
        }

        [Fact]
        public void BuscarPathProgramaArreglo_y_GenerarRMT_devuelven_lo_calculado()
        {
            var calif = Conectado();
            object dataOut;

            // The server appends the three strings to the program array, so {NM001} plus P, U, ana
            // gives four items.
            calif.BuscarPathProgramaArreglo(new object[] { "NM001" }, "P", "U", "ana", out dataOut);

            Assert.Equal(new object[] { "NM001", "P", "U", "ana" }, (object[])dataOut);
            Assert.Equal(3, calif.GenerarRMT(new object[] { "a", "b", "c" }));
        }

        [Fact]
        public void AS_GetRecords_envia_Params_como_arreglo()
        {
            // Params is a single object in Midas.IAppServer but object[] in the server contract,
            // so these cases check how the client wraps it.
            Midas.IAppServer calif = Conectado();
            object ownerData = null;
            int recsOut;

            object param = DBNull.Value;
            // DBNull is expected to go out as a one-item array of an empty string: the server
            // joins sel with it as sel,{}, sets RecsOut to 1, and Params comes back as an empty
            // string.
            Assert.Equal("sel,{}", calif.AS_GetRecords("dsA", -1, out recsOut, 0, "sel", ref param, ref ownerData));
            Assert.Equal(1, recsOut);
            Assert.Equal("", param);

            param = 5;
            // A scalar is expected to be wrapped into a one-element array, so the server sees {5}.
            Assert.Equal("sel,{5}", calif.AS_GetRecords("dsA", -1, out recsOut, 0, "sel", ref param, ref ownerData));

            param = new object[] { "x", "y" };
            Assert.Equal("sel,{x,y}", calif.AS_GetRecords("dsA", -1, out recsOut, 0, "sel", ref param, ref ownerData));
            Assert.Equal(2, recsOut);
        }

        [Fact]
        public void Miembros_AS_devuelven_lo_calculado_por_el_servidor()
        {
            Midas.IAppServer calif = Conectado();
            object ownerData = "od";
            object param = "p1";
            int errorCount;

            Assert.Equal("dsA,od", calif.AS_GetParams("dsA", ref ownerData));
            Assert.Equal("fila,2", calif.AS_RowRequest("dsB", "fila", 2, ref ownerData));
            Assert.Equal("", calif.AS_DataRequest("dsA", DBNull.Value));
            // Each AS call records its provider once per session in first-use order: dsA in
            // AS_GetParams, dsB in AS_RowRequest, and dsA again in AS_DataRequest adds nothing.
            Assert.Equal("dsA,dsB", calif.AS_GetProviderNames());

            // The result comes back through Params: the server replaces it with CommandText and
            // the old value joined, upd,p1.
            calif.AS_Execute("dsA", "upd", ref param, ref ownerData);
            Assert.Equal("upd,p1", param);

            // The server returns the null delta with ErrorCount 0, and the client is expected to
            // turn that null into DBNull.Value; a non-null delta returns whole with ErrorCount 1.
            Assert.Equal(DBNull.Value, calif.AS_ApplyUpdates("dsA", null, 0, out errorCount, ref ownerData));
            Assert.Equal(0, errorCount);
            Assert.Equal("delta", calif.AS_ApplyUpdates("dsA", "delta", 0, out errorCount, ref ownerData));
            Assert.Equal(1, errorCount);
        }

        [Fact]
        public void Las_faltas_del_servidor_llegan_como_COMException()
        {
            var sinLogin = SinLogin();
            object ownerData = null;

            // A FaultException from the server is expected to surface as COMException carrying the
            // fault text; this session never logged in.
            var ex = Assert.Throws<COMException>(() => sinLogin.BuscarFechaServidor());
            Assert.Equal("BuscarFechaServidor: la sesión no tiene login", ex.Message);

            // This client is logged in, so the login check passes and the empty provider name is
            // what fails.
            ex = Assert.Throws<COMException>(() => ((Midas.IAppServer)Conectado()).AS_GetParams("", ref ownerData));
            Assert.Equal("AS_GetParams: falta ProviderName", ex.Message);
        }

        [Fact]
        public void Con_la_conexion_perdida_vuelve_a_conectar_y_a_hacer_login()
        {
            // A port of its own, so aborting this host leaves the shared fixture untouched.
            const int puerto = 8525;
            var host = ServicioKSlCalif.Abrir(puerto);
            var calif = Conectado(puerto);
            object dataOut, ownerData = null, param = "x";
            string error;
            int recsOut, errorCount;
            try
            {
                // Con Mono la conexión perdida llega como TimeoutException: vuelve a conectar, sin reenviar
                host.Abort();
                host = ServicioKSlCalif.Abrir(puerto);
                // The new host has no session for the old channel: the first call is expected to
                // fail, the next one to succeed after the client reconnects.
                Assert.Throws<COMException>(() => calif.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
                Assert.Equal(1, calif.EjecutarSQL(new object[] { "select 1" }, out dataOut, out error));
                // The company is empty because the new session starts with it empty, and passing
                // the server's login check shows the client logged in again.
                Assert.Equal(new object[] { "", "select 1" }, (object[])dataOut);

                host.Abort();
                host = ServicioKSlCalif.Abrir(puerto);
                Assert.Throws<COMException>(() => calif.AS_ApplyUpdates("dsA", "delta", 0, out errorCount, ref ownerData));
                Assert.Equal("delta", calif.AS_ApplyUpdates("dsA", "delta", 0, out errorCount, ref ownerData));

                host.Abort();
                host = ServicioKSlCalif.Abrir(puerto);
                // Here the call is expected to succeed on the first try after the restart.
                Assert.Equal("sel,{x}", calif.AS_GetRecords("dsA", -1, out recsOut, 0, "sel", ref param, ref ownerData));

                host.Abort();
                // With no host listening, ProgramLogin is expected to return 0 while still filling
                // the error text.
                Assert.Equal(0, calif.ProgramLogin(new object[] { "ana" }, out dataOut, out error));
                Assert.NotEqual("", error);
            }
            finally
            {
                // host is replaced several times, so this aborts the latest one and frees port
                // 8525 even when an assertion fails.
                host.Abort();
            }
        }

        [Fact]
        public void Dispose_cierra_el_canal()
        {
            var calif = Conectado();

            calif.Dispose();

            // After Dispose any call is expected to throw COMException.
            Assert.Throws<COMException>(() => calif.BuscarFechaServidor());
        }
    }
}
