/*
 * Declares the COM-visible contract, under a fixed interface GUID, that KNmPrvec implements. It
 * covers channel setup through Set_Appserver, login, a generic call, the server date, program
 * paths and SQL execution, each forwarded to the remote service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmPrvecBD
{
    [Guid("E65CFB9B-13EE-473F-9B10-35989B3D6AEA")]
    [ComVisible(true)]
    public interface IKNmPrvec
    {
        void Set_Appserver(string host, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(Object pDataIN);
        void AsignaEmpresa(Object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError); 
    }
}
