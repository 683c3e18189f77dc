// Stand-in del servidor de aplicaciones Kactus: aquí no se tiene, y esto no lo reconstruye.
// Sirve el contrato IKSlCalifWCF por net.tcp y contesta con lo que recibe, sin datos fijos,
// para que KSlCalif pueda correr. Una instancia por sesión.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KSlCalifBD.ServiceReference;

namespace KSlCalifWCF
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServicioKSlCalif : IKSlCalifWCF
    {
        private string usuario;
        private string empresa = "";
        private readonly List<string> proveedores = new List<string>();

        static void Main(string[] args)
        {
            var host = Abrir(args.Length > 0 ? int.Parse(args[0]) : 8523);
            Console.WriteLine(host.Description.Endpoints[0].Address);
            Console.ReadLine();
            host.Close();
        }

        // Abre el servicio en net.tcp://localhost:{puerto}/KSlCalifWCF
        public static ServiceHost Abrir(int puerto)
        {
            var host = new ServiceHost(typeof(ServicioKSlCalif));
            host.AddServiceEndpoint(typeof(IKSlCalifWCF), new NetTcpBinding(SecurityMode.Transport), "net.tcp://localhost:" + puerto + "/KSlCalifWCF");
            host.Open();
            return host;
        }

        // Una línea por llamada; sin login la rechaza
        private void Llamada(string operacion, params object[] valores)
        {
            Console.WriteLine(operacion + " " + usuario + " " + Unir(valores));
            if (usuario == null)
                throw new FaultException(operacion + ": la sesión no tiene login");
        }

        private void LlamadaAS(string operacion, string ProviderName, params object[] valores)
        {
            Llamada(operacion, new object[] { ProviderName }.Concat(valores).ToArray());
            if (string.IsNullOrEmpty(ProviderName))
                throw new FaultException(operacion + ": falta ProviderName");
            if (!proveedores.Contains(ProviderName))
                proveedores.Add(ProviderName);
        }

        // Dentro de un object Mono solo lleva escalares y textos: los arreglos van unidos en un texto
        private static string Unir(params object[] valores)
        {
            return string.Join(",", valores.Select(v => v is object[] a ? "{" + Unir(a) + "}" : Convert.ToString(v)));
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string u = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            Console.WriteLine("ProgramLogin " + u);
            pDataOUT = new object[0];
            if (u == "")
            {
                pStError = "ProgramLogin: falta el usuario";
                return 1;
            }
            usuario = u;
            pDataOUT = new object[] { u };
            pStError = "";
            return 0;
        }

        // No hay base de datos: el delta vuelve entero como error
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            LlamadaAS("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            ErrorCount = Delta == null ? 0 : 1;
            return Delta;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            LlamadaAS("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            RecsOut = Params.Length;
            return Unir(CommandText, Params);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            LlamadaAS("AS_DataRequest", ProviderName, Data);
            return Unir(Data);
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            return string.Join(",", proveedores);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            LlamadaAS("AS_GetParams", ProviderName, OwnerData);
            return Unir(ProviderName, OwnerData);
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            LlamadaAS("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return Unir(Row, RequestType);
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            LlamadaAS("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = Unir(CommandText, Params);
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Concat(new object[] { pStParams, pStTipUsua, pStCodUsua }).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa", pDataIN);
            empresa = Unir(pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL", pDataIN);
            pDataOUT = new object[] { empresa }.Concat(pDataIN).ToArray();
            pStError = "";
            return pDataIN.Length;
        }
    }
}
