/*
 * Declares the COM interface, under a fixed GUID, for the endpoint setup, login and other service
 * operations that KNmFapar implements and forwards to the service.
 */
using System;
using System.Runtime.InteropServices;

namespace KNmFaparBD
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [GuidAttribute("F554FEB4-7BCB-4680-AA4F-764A5932EEF4")]
    public interface IKNmFapar
    {
        /// <summary>
        /// Must be called before any other member.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);
        int ProgramLogin(Object p_data_in, out Object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(Object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out Object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
