using System;
using System.Net.Sockets;
using System.Text;

namespace GalvaRel
{
    /// <summary>
    /// 요청 한 건의 소켓과 수신 버퍼. 소켓은 NetMod 가 닫는다.
    /// Dispose 는 받은 데이터를 지운다(두 번 불러도 된다).
    /// </summary>
    public class StateObject : IDisposable
    {
        public const int BufferSize = 3072;
        public Socket workSocket = null;
        public StringBuilder sb = new StringBuilder();
        public byte[] rcBuffer = new byte[BufferSize];

        public void Dispose()
        {
            if (rcBuffer != null)
            {
                Util.ByteArraryMemset(ref rcBuffer, 0);
            }
            if (sb != null)
            {
                sb.Clear();
            }
            workSocket = null;
        }
    }
}
