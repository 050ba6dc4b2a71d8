namespace GalvaRel
{
    using System;

    /// <summary>
    /// Window of the byte request (CT): the work of frmUnit (track 2, signature) for CatReq, the result into CatRes
    /// for Make_Cat, its data as a byte block. It shares frmUnit.chkVisible, so PosEndEvent cancels it as frmUnit.
    /// </summary>
    public class frmMsgByte : frmUnit
    {
        public frmMsgByte()
        {
            this.Name = "frmMsgByte";
            this.Text = "frmMsgByte";
        }

        protected override void LoadRequest()
        {
            // Data_Parsing_Byte leaves gReaderComm empty; PosEndEvent sends ESC only while it holds a 2-letter command.
            ComMod.Instance.gReaderComm = Util.BytAry2Str(ComMod.Instance.CatReq.Command_ID);
            ComMod.req_Cat r = ComMod.Instance.CatReq;
            SetRequest(r.TitleMsg, r.SubTitleMsg, r.TimeOut, r.SignYN, r.SignFileName, r.TwoTrackYN);
        }

        protected override void SaveResult()
        {
            Util.ByteMemCopy(ComMod.Instance.CatReq.SubTran_ID, ComMod.Instance.CatRes.SubTran_ID);
            Util.ByteMemCopy(m_ResCode, ComMod.Instance.CatRes.resCode);
            byte[] bytData = Util.Str2BytAry(m_ResData);
            Array.Copy(bytData, ComMod.Instance.CatRes.data, Math.Min(bytData.Length, ComMod.Instance.CatRes.data.Length));
        }
    }
}
