using System;
using System.ComponentModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Security;
using System.Security.Permissions;
using System.Threading;

namespace GalvaRel.Module
{
    class NetMod : IDisposable
    {
        #region ENUM
        /// <summary>
        /// Init returns these as int: 0 on success, -1 when IsTcpPortAvailable finds port 1515
        /// taken, -2 when StartListening_Sync fails and -3 when the sync thread is not Running
        /// after the start-up wait.
        /// </summary>
        public enum NETMOD_RESULT_CODE : int
        {
            RESULT_OK = 0,
            IS_TCP_PORT_RUN = -1,
            SERVER_SOCKET_LISTEN_FAIL = -2,
            SYNC_THREAD_NOT_RUNNING = -3,
        };
        #endregion

        /// <summary>
        /// Set by Init and nulled by Dispose, and static like the other fields here, so every
        /// instance shares them. This one gets requests whose first character is not 0x06; its
        /// length argument comes from the string form of the buffer.
        /// </summary>
        private static Action<DravezaAgent.PacketParsingEventArgs> CB_PardingFunc_STR;
        /// <summary>
        /// Gets requests whose first character is 0x06, with the byte count actually received as
        /// its length.
        /// </summary>
        private static Action<DravezaAgent.PacketParsingEventArgs> CB_PardingFunc_BYTE;
        /// <summary>
        /// Set by AcceptCallback when it starts a receive and cleared by Send, or by ReadCallback
        /// when nothing was read. AcceptCallback waits on it before starting the next receive, so
        /// in async mode only one request is handled at a time until its reply is sent.
        /// </summary>
        private static bool m_bAsyncLockFlg = false;
        private static Socket m_listener;
        private static IPEndPoint localEndPoint;
        /// <summary>
        /// The sync loop reads this only between requests, so setting it alone does not wake a
        /// thread blocked in Accept; Dispose also closes the listener.
        /// </summary>
        public static bool turnoffThread = false;
        private static ThreadStart th;
        /// <summary>
        /// The sync-mode worker running StartAcceptAndReceive_Sync; it stays null in async mode.
        /// </summary>
        private static Thread t;

        #region IDisposable ¸â¹öº¯¼ö
        /// <summary>
        /// Static, so once any instance has been disposed, a later Dispose on any instance returns
        /// at once.
        /// </summary>
        public static bool disposed
        {
            get;
            set;
        }
        /// <summary>
        /// Per instance, unlike the static socket state. It is true from the start of a receive
        /// until the request is answered or dropped, and Dispose polls it.
        /// </summary>
        public bool IsBussy
        {
            get;
            set;
        }
        #endregion

        #region IDisposable ¸Þ¼­µå
        /// <summary>
        /// With disposing false, Dispose only sets the flag; the listener and the thread are left
        /// as they are.
        /// </summary>
        ~NetMod()
        {
            Dispose(false);
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
                return;
            if (disposing)
            {
                // Polls every 100 ms with no timeout. In async mode IsBussy is cleared by Send, or
                // by ReadCallback when nothing was read, so a request that is read and never gets a
                // reply keeps Dispose here.
                while (this.IsBussy)
                {
                    Util.Sleep(100, true);
                }

                // Set before the listener is closed, so a sync loop that survives the close sees
                // it on its next pass and leaves.
                turnoffThread = true;


                if (m_listener != null)
                {
                    // Close ends pending and blocking socket calls, which is how both modes learn
                    // of shutdown; the field is then nulled, so the null checks in the sync loop
                    // skip a second close.
                    m_listener.Close();
                    m_listener.Dispose();
                    m_listener = null;
                }

                // Only sync mode has a thread to join. In async mode, pending callbacks are
                // stopped by DravezaAgent.IsClosed and by the closed listener.
                if (!ComMod.Instance.SocketAsync)
                {
                    if (t != null)
                    {
                        // Blocks until StartAcceptAndReceive_Sync returns, either through the
                        // 10004 path or through the turnoffThread check.
                        t.Join();
                    }
                    t = null;
                    th = null;
                }

                if (localEndPoint != null)
                {
                    localEndPoint = null;
                }

                // Cleared only after the worker has stopped in sync mode, so the loop cannot call
                // a nulled callback while a request is still being handled.
                CB_PardingFunc_STR = null;
                CB_PardingFunc_BYTE = null;
            }
            disposed = true;
        }
        #endregion

        /// <summary>
        /// The caller must check the returned code; only the sync branch can report a listen
        /// failure, since StartListening_Async logs its own errors and returns nothing.
        /// </summary>
        public int Init(Action<DravezaAgent.PacketParsingEventArgs> _CB_PARSING_FUNC_STR, Action<DravezaAgent.PacketParsingEventArgs> _CB_PARSING_FUNC_BYTE)
        {
            CB_PardingFunc_STR = _CB_PARSING_FUNC_STR;
            CB_PardingFunc_BYTE = _CB_PARSING_FUNC_BYTE;
            // Checks the same fixed port that both start methods bind.
            if (!IsTcpPortAvailable(1515))
            {
                return (int)NETMOD_RESULT_CODE.IS_TCP_PORT_RUN;
            }
            if (ComMod.Instance.SocketAsync)
            {
                StartListening_Async();
            }
            else
            {
                // StartListening_Sync returns -1 on any exception, which is reported here as
                // SERVER_SOCKET_LISTEN_FAIL (-2), not as IS_TCP_PORT_RUN.
                if (StartListening_Sync() != 0)
                {
                    return (int)NETMOD_RESULT_CODE.SERVER_SOCKET_LISTEN_FAIL;
                }

                th = new ThreadStart(StartAcceptAndReceive_Sync);
                t = new Thread(th);
                t.Start();

                // Checks up to three times with a 300 ms sleep after each miss, so a thread that
                // never reaches Running costs about 900 ms before the last check below fails.
                for (int i = 0; i < 3; i++)
                {
                    if (t.ThreadState.CompareTo(ThreadState.Running) == 0)
                    {
                        break;
                    }
                    Util.Sleep(300, true);
                }

                // ThreadState.Running is 0, so CompareTo returning 0 means the state is exactly
                // Running and no other flag is set.
                if (t.ThreadState.CompareTo(ThreadState.Running) != 0)
                {
                    VanMod.call_agent_log_print_rtn(String.Format("NetMode Init error : {0}", t.ThreadState), "STAT");
                    return (int)NETMOD_RESULT_CODE.SYNC_THREAD_NOT_RUNNING;
                }
            }

            return (int)NETMOD_RESULT_CODE.RESULT_OK;
        }

        /// <summary>
        /// Returns false if an active connection or a listener uses this port on loopback.
        /// Connections are compared with Equals, listeners with IPAddress.IsLoopback.
        /// </summary>
        public bool IsTcpPortAvailable(int tcpPort)
        {
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();

            foreach (TcpConnectionInformation connInfo in ipGlobalProperties.GetActiveTcpConnections())
            {
                if (connInfo.LocalEndPoint.Port == tcpPort && connInfo.LocalEndPoint.Address.Equals(IPAddress.Loopback))
                {
                    return false;
                }
            }

            foreach (IPEndPoint ipEndPoint in ipGlobalProperties.GetActiveTcpListeners())
            {
                if (ipEndPoint.Port == tcpPort && IPAddress.IsLoopback(ipEndPoint.Address))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns 0 once the listener is bound and listening, or -1 after logging any exception;
        /// m_listener may then be left half set up.
        /// </summary>
        public int StartListening_Sync()
        {
            try
            {
                // Loopback only: clients on other hosts cannot reach this listener.
                localEndPoint = new IPEndPoint(IPAddress.Loopback,1515);
                m_listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
                {
            		ReceiveTimeout = 5 * 1000, //ms
            		SendTimeout = 10 * 1000, //ms
            		NoDelay = true, // Socket data °¡ bufferring ¾Æ´Ï¶ó¼­ NoDelayÀÌ false
					ExclusiveAddressUse = false,
					ReceiveBufferSize = 3072, //3072
					SendBufferSize = 3072 //3072
                };
                // ReuseAddress has to be set before Bind to affect it, so the port can be bound
                // again while old connections to it are still closing.
                m_listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                m_listener.Bind(localEndPoint);
                // Up to 10 pending connections can queue while the loop is busy with one request.
                m_listener.Listen(10);
            }
            catch (Exception ex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Sync occurred error : {0}", ex.Message.ToString()), "STAT");
                return -1;
            }

            return (int)NETMOD_RESULT_CODE.RESULT_OK;
        }

        /// <summary>
        /// Handles exactly one receive per connection: accept, read at most 3072 bytes, dispatch,
        /// then close. A request longer than one Receive returns is cut at what that call
        /// delivered.
        /// </summary>
        public void StartAcceptAndReceive_Sync()
        {
            // Reused for every connection and cleared before each Receive, so no byte of an earlier
            // request reaches the parser.
            byte[] bytes = new Byte[3072];
            Socket handler = null;

            int rtnCrc = 0; //crc check÷÷
            while (!turnoffThread)
            {
                try
                {
                    StateObject st = new StateObject();

                    try
                    {
                        // Blocks until a client connects or the listener is closed.
                        st.workSocket = m_listener.Accept();
                    }

                    catch (System.Net.Sockets.SocketException se)
                    {
                        throw se;
                    }
                    catch (Exception ex)
                    {
                        throw new ArgumentException(String.Format("Accept Error : {0}", ex.Message.ToString()));
                    }

                    handler = st.workSocket;
                    if (handler == null)
                    {
                        throw new NullReferenceException(String.Format("NetMod StartAcceptAndReceive_Sync NULL Point Error wrHandler.Target"));
                    }
                    if (!handler.Connected)
                    {
                        handler.Close();
                        throw new ArgumentException(String.Format("NetMod StartAcceptAndReceive_Sync Not Connected wrHandler.Target"));
                    }

                    // From here until the socket is closed, Dispose waits in its polling loop.
                    IsBussy = true;

                    rtnCrc = 0;
                    handler.ReceiveTimeout = 5 * 1000; //ms
                    // Stays -2 if Receive throws, for example after the 5-second ReceiveTimeout,
                    // so such a request is skipped like an empty one and its socket is closed
                    // below.
                    int bByteCnt = -2;
                    Array.Clear(bytes, 0, bytes.Length);

                    try
                    {
                        // Returns 0 when the client closes without sending, which also skips
                        // parsing.
                        bByteCnt = handler.Receive(bytes);
                    }
                    catch (Exception ex)
                    {
                        VanMod.call_agent_log_print_rtn(String.Format("StartAcceptAndReceive_Sync Exception Receive error : {0}", ex.Message.ToString()), "STAT");
                    }

                    if (bByteCnt > 0)
                    {
                        // The whole 3072-byte buffer is converted, not just bByteCnt bytes. If the
                        // result is empty, sb[0] throws IndexOutOfRangeException, and the outer
                        // catch ends the request.
                        st.sb.Append(Util.BytAry2Str((byte[])bytes));
                        if (0X06 == st.sb[0]) // ¹ÙÀÌÆ® ·Î ÀÐ´Â °æ¿ì
                        {
                            // The last received byte is taken as a checksum over the bytes before
                            // it: with 10 bytes read, the CRC of bytes 0 to 8 is compared with
                            // bytes[9]. A mismatch is only logged, and the packet is still parsed.
                            rtnCrc = Util.Make_Crc_Array(bytes, (int)(bByteCnt - 1));
                            if (!rtnCrc.Equals(bytes[(int)(bByteCnt - 1)]))
                            {
                                VanMod.call_agent_log_print_rtn("CRC Error", "STAT");
                            }
                            // The parser gets st.rcBuffer, a copy, so the reused local buffer can
                            // be cleared for the next connection without touching what was handed
                            // on.
                            Util.ByteMemCopy(bytes, 0, st.rcBuffer, 0, 3072);
                            // A reply has to be sent from inside the callback, through Send with
                            // st.workSocket, because the socket is closed as soon as the callback
                            // returns.
                            CB_PardingFunc_BYTE(new DravezaAgent.PacketParsingEventArgs(st, st.rcBuffer, bByteCnt));
                        }
                        else  // ¹®ÀÚ·Î ÀÐ´Â °æ¿ì
                        {
                            rtnCrc = Util.Make_Crc_Array(bytes, (int)(bByteCnt - 1));
                            if (!rtnCrc.Equals(bytes[(int)(bByteCnt - 1)]))
                            {
                                VanMod.call_agent_log_print_rtn("CRC Error", "STAT");
                            }
                            try
                            {
                                // Hook failures are logged and never stop the parse, so the string
                                // callback runs whether or not HookStart succeeded.
                                if (ComMod.Instance.gHookYN.Equals("1"))
                                {
                                    Hook.Instance.HookStart();           //ÈÇÅ· ½ÃÀÛ
                                }
                            }
                            catch (Exception e)
                            {
                                VanMod.call_agent_log_print_rtn(String.Format("StartAcceptAndReceive_Sync error[HookStart] : {0}", e.Message.ToString()), "STAT");
                            }
                            Util.ByteMemCopy(bytes, 0, st.rcBuffer, 0, 3072);
                            CB_PardingFunc_STR(new DravezaAgent.PacketParsingEventArgs(st, st.rcBuffer, Util.BytAry2Str(st.rcBuffer).Length));
                            try
                            {
                                if (ComMod.Instance.gHookYN.Equals("1"))
                                {
                                    Hook.Instance.HookEnd();              //ÈÇÅ· Á¾·á
                                }
                            }
                            catch (Exception e)
                            {
                                VanMod.call_agent_log_print_rtn(String.Format("StartAcceptAndReceive_Sync error[HookEnd] : {0}", e.Message.ToString()), "STAT");
                            }
                        }
                    }

                    // Send also clears this when it runs; it is cleared here again for requests
                    // that got no reply, such as empty reads.
                    IsBussy = false;

                    if (handler != null)
                    {
                        VanMod.call_agent_log_print_rtn("SocketClose", "STAT");
                        handler.Close();
                    }
                    // Forces a full collection and waits for finalizers after every request, so
                    // each connection costs a blocking GC on this thread.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();

                }
                catch (SocketException se)
                {
                    // Winsock error 10004 (WSAEINTR, an interrupted blocking call) is what a
                    // blocked Accept can raise when Dispose closes the listener. When idle, the
                    // thread leaves the loop at once; when busy, it logs and loops again.
                    if (10004 == se.ErrorCode)
                    {
                        if (this.IsBussy)
                        {
                            VanMod.call_agent_log_print_rtn(String.Format("StartAcceptAndReceive_Sync SocketException error : {0}", se.Message.ToString()), "STAT");
                        }
                        else
                        {
                            if (m_listener != null)
                            {
                                m_listener.Close();
                            }
                            return;
                        }
                    }
                    else
                    {
                        // Any other socket error is logged, and the loop goes back to Accept.
                        VanMod.call_agent_log_print_rtn(String.Format("StartAcceptAndReceive_Sync Exception error : {0}", se.Message.ToString()), "STAT");
                    }
                }
                catch (Exception ex)
                {
                    // Reached from the rethrown accept errors, the null or not-connected handler
                    // checks and parse failures. The handler closed below is the last one
                    // assigned, which may belong to an earlier pass.
                    VanMod.call_agent_log_print_rtn(String.Format("StartListening_Sync occurred error : {0}", ex.Message.ToString()), "STAT");
                    // As after a parse, the request ends: not busy, and its socket closed.
                    IsBussy = false;
                    if (handler != null)
                    {
                        handler.Close();
                    }
                }
            }

            // Reached when turnoffThread ends the loop; the listener is closed here as well as in
            // Dispose.
            if (m_listener != null)
            {
                m_listener.Close();
            }
        }

        /// <summary>
        /// Unlike the sync path, the socket is created outside the try, so a failure there reaches
        /// Init's caller as an exception, while Bind, Listen and AcceptAsync errors are only
        /// logged.
        /// </summary>
        private void StartListening_Async()
        {
            localEndPoint = new IPEndPoint(IPAddress.Loopback, 1515);
            m_listener = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp)
            {
                ReceiveTimeout = 10 * 1000, //ms
                SendTimeout = 10 * 1000, //ms
                NoDelay = true, // Socket data °¡ bufferring ¾Æ´Ï¶ó¼­ NoDelayÀÌ false
                ExclusiveAddressUse = false,
                ReceiveBufferSize = 3072, //3072
                SendBufferSize = 3072 //3072
            };
            m_listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);

            try
            {
                m_listener.Bind(localEndPoint);
                m_listener.Listen(10);
                SocketAsyncEventArgs saea = new SocketAsyncEventArgs();
                saea.Completed += new EventHandler<SocketAsyncEventArgs>(AcceptCallback);
                // AcceptAsync returns false when the accept finished at once; Completed is then
                // not raised, so the callback has to be called here by hand, on the Init thread.
                if (!m_listener.AcceptAsync(saea))
                {
                    AcceptCallback(m_listener, saea);
                }

            }
            catch (SocketException se)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[SocketException] Error : {0} ", se.Message.ToString()), "STAT");
            }
            catch (ArgumentNullException argnex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[ArgumentNullException] : {0}", argnex.Message.ToString()), "STAT");
            }
            catch (ObjectDisposedException Oderex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[ObjectDisposedException] : {0}", Oderex.Message.ToString()), "STAT");
            }
            catch (SecurityException secuex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[System.Security.SecurityException] : {0}", secuex.Message.ToString()), "STAT");
            }
            catch (InvalidOperationException invaex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[InvalidOperationException] : {0}", invaex.Message.ToString()), "STAT");
            }
            catch (ArgumentOutOfRangeException argex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[ArgumentOutOfRangeException] : {0}", argex.Message.ToString()), "STAT");
            }
            catch (ArgumentException argeex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[ArgumentException] : {0}", argeex.Message.ToString()), "STAT");
            }
            catch (NotSupportedException notsex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[NotSupportedException] : {0}", notsex.Message.ToString()), "STAT");
            }
        }

        /// <summary>
        /// Handles one finished accept, clears e.AcceptSocket (AcceptAsync needs it null to reuse
        /// e), then re-arms. It loops while AcceptAsync completes synchronously instead of
        /// recursing. Re-arming stops once DravezaAgent.IsClosed is set.
        /// </summary>
        void AcceptCallback(object sender, SocketAsyncEventArgs e)
        {
            try
            {
                // In the direct call from StartListening_Async the sender is m_listener; re-arming
                // uses this socket.
                Socket s = (Socket)sender;

                // ¿©·¯ accept ¸¦ µ¿½Ã¿¡ ¼öÇàÇÏ±â À§ÇÏ¿©...
                do
                {
                    try
                    {
                        Socket handler = e.AcceptSocket;
                        if (handler != null)
                        {
                            StateObject st = new StateObject();
                            st.workSocket = handler;

                            // Polls once a second until the previous request's reply has been
                            // sent. When this runs on the thread that called AcceptAsync, that
                            // thread stays here too, and no further accept is armed in the
                            // meantime.
                            while (m_bAsyncLockFlg)
                            {
                            	Util.Sleep(1000, true);
                            }

                            IsBussy = true;
                            m_bAsyncLockFlg = true;
                            // Reads at most 3072 bytes in one receive; ReadCallback handles
                            // whatever this single read returns.
                            handler.BeginReceive(st.rcBuffer, 0, 3072, SocketFlags.None, new AsyncCallback(ReadCallback), st);
                        }
                        else
                        {
                            // An accept that completes without a socket is only logged, and the
                            // loop re-arms.
                            VanMod.call_agent_log_print_rtn("Wrong packet header accept.", "STAT");
                        }
                    }
                    catch (ArgumentNullException ex)
                    {
                        // Each inner catch logs only while DravezaAgent.IsClosed is false, so
                        // errors caused by shutdown closing the listener stay out of the log.
                        if (!DravezaAgent.IsClosed)
                        {
                            VanMod.call_agent_log_print_rtn(String.Format("AcceptCallback occurred error [ArgumentNullException] : {0}", ex.ToString()), "STAT");
                        }
                    }

                    catch (SocketException ex)
                    {
                        if (!DravezaAgent.IsClosed)
                        {
                            VanMod.call_agent_log_print_rtn(String.Format("AcceptCallback occurred error [SocketException] : {0}", ex.ToString()), "STAT");
                        }
                    }

                    catch (ObjectDisposedException ex)
                    {
                        if (!DravezaAgent.IsClosed)
                        {
                            VanMod.call_agent_log_print_rtn(String.Format("AcceptCallback occurred error [ObjectDisposedException] : {0}", ex.ToString()), "STAT");
                        }
                    }

                    catch (ArgumentOutOfRangeException ex)
                    {
                        if (!DravezaAgent.IsClosed)
                        {
                            VanMod.call_agent_log_print_rtn(String.Format("AcceptCallback occurred error [ArgumentOutOfRangeException] : {0}", ex.ToString()), "STAT");
                        }
                    }

                    finally
                    {
                        // SocketAsyncEventArgs ¸¦ reuseÇÒ ¶§´Â..
                        // SocketError ¸¦ ´Ù½Ã »ç¿ëÇÏ°Ô µÉ ¶§ ´ÜÀ§ ¾ÆÀÌÅÛÀÌ ÀÖ´Ù¸é ÇÑ¹ø¸¸ »ç¿ëÇÏµµ·Ï..
                        e.AcceptSocket = null;
                    }
                } while (!DravezaAgent.IsClosed && !s.AcceptAsync(e));
            }
            catch (SocketException se)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[SocketException] Error : {0} ", se.Message.ToString()), "STAT");
            }
            catch (ArgumentNullException argnex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[ArgumentNullException] : {0}", argnex.Message.ToString()), "STAT");
            }
            catch (ObjectDisposedException Oderex)
            {
                // AcceptAsync on a listener that Dispose has closed lands here and ends the accept
                // chain for good; nothing re-arms it.
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[ObjectDisposedException] : {0}", Oderex.Message.ToString()), "STAT");
            }
            catch (SecurityException secuex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[System.Security.SecurityException] : {0}", secuex.Message.ToString()), "STAT");
            }
            catch (InvalidOperationException invaex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[InvalidOperationException] : {0}", invaex.Message.ToString()), "STAT");
            }
            catch (ArgumentOutOfRangeException argex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[ArgumentOutOfRangeException] : {0}", argex.Message.ToString()), "STAT");
            }
            catch (ArgumentException argeex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[ArgumentException] : {0}", argeex.Message.ToString()), "STAT");
            }
            catch (NotSupportedException notsex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("StartListening_Async[NotSupportedException] : {0}", notsex.Message.ToString()), "STAT");
            }
        }

        /// <summary>
        /// Runs on an I/O thread. The lock, taken by AcceptCallback, is set again first and stays
        /// set until Send runs. When nothing is read (the client closed, reset or timed out) the lock and busy flag
        /// are cleared here and the socket is closed.
        /// </summary>
        private void ReadCallback(IAsyncResult ar)
        {
            // AcceptCallback already set the lock before BeginReceive; setting it again keeps it
            // held for the whole parse.
            m_bAsyncLockFlg = true;

            int rtnCrc = 0;
            StateObject state = (StateObject)ar.AsyncState;
            Socket handler = state.workSocket;

            int bytesRead = 0;
            try
            {
                // If EndReceive throws, bytesRead stays 0 and the request is treated as empty in
                // the else branch.
                bytesRead = handler.EndReceive(ar);
            }
            catch (Exception ex)
            {
                VanMod.call_agent_log_print_rtn(String.Format("ReadCallback occurred error[EndReceive] : {0}", ex.Message.ToString()), "STAT");
            }

            if (bytesRead > 0)
            {
                // Converts the whole rcBuffer, not only bytesRead bytes, so the first character
                // tested is the first received byte unless the conversion yields an empty string.
                state.sb.Append(Util.BytAry2Str((byte[])state.rcBuffer));
                if (0X06 == state.sb[0]) // ¹ÙÀÌÆ® ·Î ÀÐ´Â °æ¿ì
                {
                    // In this branch the CRC is computed but not compared, and the byte callback
                    // runs regardless.
                    rtnCrc = Util.Make_Crc_Array(state.rcBuffer, (int)(bytesRead - 1));
                    CB_PardingFunc_BYTE(new DravezaAgent.PacketParsingEventArgs(state, state.rcBuffer, bytesRead));
                }
                else  // ¹®ÀÚ·Î ÀÐ´Â °æ¿ì
                {
                    rtnCrc = Util.Make_Crc_Array(state.rcBuffer, (int)(bytesRead - 1));
                    // Same check as the sync loop: with 5 bytes read, the CRC of rcBuffer[0..3]
                    // must equal rcBuffer[4], and a mismatch is only logged.
                    if (!rtnCrc.Equals(state.rcBuffer[bytesRead - 1]))
                    {
                        VanMod.call_agent_log_print_rtn("CRC Error", "STAT");
                    }

                    try
                    {
                        if (ComMod.Instance.gHookYN.Equals("1"))
                        {
                            Hook.Instance.HookStart(); //ÈÇÅ· ½ÃÀÛ
                        }
                    }
                    catch (Exception e)
                    {
                        VanMod.call_agent_log_print_rtn(String.Format("ReadCallback occurred error[HookStart] : {0}", e.Message.ToString()), "STAT");
                    }
                    // The parser has to reply through Send on state.workSocket; until it does, the
                    // lock stays set and AcceptCallback keeps waiting.
                    CB_PardingFunc_STR(new DravezaAgent.PacketParsingEventArgs(state, state.rcBuffer, Util.BytAry2Str(state.rcBuffer).Length));
                    try
                    {
                        if (ComMod.Instance.gHookYN.Equals("1"))
                        {
                            Hook.Instance.HookEnd();              //ÈÇÅ· Á¾·á
                        }
                    }
                    catch (Win32Exception e)
                    {
                        VanMod.call_agent_log_print_rtn(String.Format("ReadCallback occurred error[HookEnd] : {0}", e.Message.ToString()), "STAT");
                    }
                }
                // The socket is not closed on this path; SendCallback closes it once the reply has
                // been written.
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
            else
            {
                // With no reply to send, the lock and busy flag are released here so that
                // AcceptCallback and Dispose can go on.
                m_bAsyncLockFlg = false;
                IsBussy = false;
                handler.Close();
            }
        }

        /// <summary>
        /// Clears the async lock and IsBussy whether or not sending fails. In async mode this
        /// happens as soon as BeginSend is issued, before the send completes. The handler is not
        /// closed here: SendCallback closes it in async mode, the accept loop in sync mode.
        /// </summary>
        public void Send(Socket handler, byte[] data)
        {
            try
            {
                if (ComMod.Instance.SocketAsync)
                {
                    // A copy, since the callers clear their buffer as soon as Send returns.
                    handler.BeginSend((byte[])data.Clone(), 0, data.Length, SocketFlags.None, new AsyncCallback(SendCallback), handler);
                }
                else
                {
                    // In sync mode the call blocks until the data is handed to the socket, and the
                    // accept loop closes the socket afterwards.
                    handler.Send(data);
                }
            }
            catch (SocketException sockEx)
            {
                VanMod.call_agent_log_print_rtn(String.Format("NetMod::Send - BeginSend[SocketException] Error : {0} - {1} ", sockEx.ErrorCode, sockEx.Message.ToString()), "STAT");
            }
            catch (ArgumentNullException argnEx)
            {
                VanMod.call_agent_log_print_rtn(String.Format("NetMod::Send - BeginSend[ArgumentNullException] Error : {0} ", argnEx.Message.ToString()), "STAT");
            }
            catch (ArgumentOutOfRangeException argrEx)
            {
                VanMod.call_agent_log_print_rtn(String.Format("NetMod::Send - BeginSend[ArgumentOutOfRangeException] Error : {0} ", argrEx.Message.ToString()), "STAT");
            }
            catch (ObjectDisposedException objdEx)
            {
                VanMod.call_agent_log_print_rtn(String.Format("NetMod::Send - BeginSend[ObjectDisposedException] Error : {0} ", objdEx.Message.ToString()), "STAT");
            }

            // Runs after any logged failure too, so a reply that could not be sent still lets the
            // next request in and lets Dispose finish.
            m_bAsyncLockFlg = false;
            this.IsBussy = false;
        }

        public void Send(Socket handler, string data)
        {
            // Util.Str2BytAry makes the bytes that go on the wire; no length prefix or terminator
            // is added here.
            byte[] byteData = Util.Str2BytAry(data);

            Send(handler, byteData);

            // This runs as soon as Send returns, which in async mode is before the send completes;
            // the clone taken in Send keeps this clearing away from the bytes still being sent.
            Util.ByteArraryMemset(ref byteData, 0);
            byteData.Initialize();
        }

        /// <summary>
        /// Completes an async send and closes the socket, as the sync loop does after its one
        /// request. Errors are logged only.
        /// </summary>
        void SendCallback(IAsyncResult ar)
        {
            try
            {
                // The state is the handler passed to BeginSend by Send; anything else is ignored.
                Socket handler = ar.AsyncState as Socket;
                if (handler != null)
                {
                    // EndSend rethrows any error from the send, in which case the Close below is
                    // skipped and the error is logged.
                    handler.EndSend(ar);
                    handler.Close();
                }
            }
            catch (SocketException sEx)
            {
                VanMod.call_agent_log_print_rtn(String.Format("NetMod::Send - SendCallback[SocketException] Error : {0} ", sEx.Message.ToString()), "STAT");
            }
            catch (ArgumentNullException argnEx)
            {
                VanMod.call_agent_log_print_rtn(String.Format("NetMod::Send - SendCallback[ArgumentNullException] Error : {0} ", argnEx.Message.ToString()), "STAT");
            }
            catch (ArgumentException argEx)
            {
                VanMod.call_agent_log_print_rtn(String.Format("NetMod::Send - SendCallback[ArgumentException] Error : {0} ", argEx.Message.ToString()), "STAT");
            }
            catch (InvalidOperationException invOpEx)
            {
                VanMod.call_agent_log_print_rtn(String.Format("NetMod::Send - SendCallback[InvalidOperationException] Error : {0} ", invOpEx.Message.ToString()), "STAT");
            }
        }
    }
}
