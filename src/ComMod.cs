/*
 * Holds the process-wide state of the agent in one lazily created object: fixed-layout request and
 * response buffers for the communication, card terminal, unit and trade messages, the settings
 * read from and written to INI files in the info folder, the server endpoints derived from them,
 * and eight per-van store records. Load_Ini must run first. It sets DOC_PATH and LOG_PATH, which
 * every other INI method builds its paths from. It also calls SetAgentName and Set_ServerInfo, but
 * only after reading the flags they depend on. The cls_ methods refill every field of one buffer
 * with a single byte, and Clear_Buff runs them all with '?', a space and NUL, so the buffers end
 * zeroed. Static helpers provide XOR hex and AES string encryption for the stored WK, the server
 * entries and the certification log, plus case-sensitive tables that turn service, reader error
 * and trade codes into text or a yes/no answer.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Management;
using System.Reflection;
using System.Security.Cryptography;
using AxDravezaNacfOcxLib;
using AxDravezaSCROcxLib;
using AxDravezaTITOcxLib;
using AxDravezaSignOcxLib;
using AxDravezaSlgPayOcxLib;
using AxKISTSLib;

namespace GalvaRel
{
    /// <summary>
    /// 
    /// </summary>
    public class ComMod
    {
        /// <summary>
        /// Private, so Instance is the only way to obtain an object. It allocates every byte array
        /// at exactly the length given by its field's SizeConst. The cls_ methods read each array's
        /// Length and fill it in place, so they would fail on a null array. Marshalling a
        /// ByValArray field whose array length differs from its SizeConst raises an
        /// ArgumentException.
        /// </summary>
        private ComMod()
        {
            // CommReq's data block holds UNIT_RECV_DATA_SIZE (2048) bytes, while CommRes's data
            // block holds only 3, matching the SizeConst of 3 on res_Comm.data. Every header and
            // check byte starts at 0x00.
            CommReq = new req_Comm() { Header_ID = 0x00, Command_ID = new byte[2], Data_Size = new byte[4], data = new byte[UNIT_RECV_DATA_SIZE], Lrc = 0x00 };
            CommRes = new res_Comm() { Header_ID = 0x00, Command_ID = new byte[2], Data_Size = new byte[4], data = new byte[3], Lrc = 0x00 };

            // CatReq and UnitReq have the same field list and sizes. With only byte fields in
            // sequential layout, each marshalled image is
            // 1+2+4+2+15+6+1+2+1+120+10+80+80+1+2+4+2048+1 = 2380 bytes, with no padding between
            // fields.
            CatReq = new req_Cat()
            {
                Header_ID = 0x00,
                Command_ID = new byte[2],
                Spec_Size = new byte[4],
                Tran_ID = new byte[2],
                AddressNO1 = new byte[15],
                AddressNO2 = new byte[6],
                UIMode = 0x00,
                TimeOut = new byte[2],
                SignYN = 0x00,
                SignFileName = new byte[120],
                GroupCode = new byte[10],
                TitleMsg = new byte[80],
                SubTitleMsg = new byte[80],
                TwoTrackYN = 0x00,
                SubTran_ID = new byte[2],
                Data_Size = new byte[4],
                data = new byte[UNIT_RECV_DATA_SIZE],
                Lrc = 0x00
            };
            // res_Cat marshals in its declared order (header, command, the two transaction IDs,
            // size, result code, data, check byte), giving 1+2+2+2+4+4+2048+1 = 2064 bytes. The
            // order of this initializer does not affect that layout.
            CatRes = new res_Cat() { Header_ID = 0x00, Command_ID = new byte[2], Tran_ID = new byte[2], SubTran_ID = new byte[2], Data_Size = new byte[4], resCode = new byte[4], data = new byte[UNIT_RECV_DATA_SIZE], Lrc = 0x00 };

            // req_Unit is a class whose own constructor already allocates these arrays. This
            // initializer then replaces them with fresh arrays of the same sizes, so the resulting
            // object looks the same either way.
            UnitReq = new req_Unit()
            {
                Header_ID = 0x00,
                Command_ID = new byte[2],
                Spec_Size = new byte[4],
                Tran_ID = new byte[2],
                AddressNO1 = new byte[15],
                AddressNO2 = new byte[6],
                UIMode = 0x00,
                TimeOut = new byte[2],
                SignYN = 0x00,
                SignFileName = new byte[120],
                GroupCode = new byte[10],
                TitleMsg = new byte[80],
                SubTitleMsg = new byte[80],
                TwoTrackYN = 0x00,
                SubTran_ID = new byte[2],
                Data_Size = new byte[4],
                data = new byte[UNIT_RECV_DATA_SIZE],
                Lrc = 0x00
            };
            // UnitRes gets two 2048-byte blocks, data and bytData. Both must be allocated here,
            // because cls_UnitRes only fills arrays that are not null.
            UnitRes = new res_Unit() { Header_ID = 0x00, Command_ID = new byte[2], Tran_ID = new byte[2], SubTran_ID = new byte[2], resCode = new byte[4], Data_Size = new byte[4], data = new byte[UNIT_RECV_DATA_SIZE], bytData = new byte[UNIT_RECV_DATA_SIZE], Lrc = 0x00 };
            // UnitData holds reader results as plain strings, all empty at the start. It is not
            // part of any marshalled layout.
            UnitData = new data_Unit();

            // default(MviStoreInfo) leaves TID, WK and RATE null and SERVICE_COUNT at 0. Only the
            // SERVICE_INFO array is then allocated. Its four entries keep null IP and PORT strings
            // until something assigns them, unlike new MviStoreInfo(true), which sets every string
            // to empty.
            MviDravezaInfo = default(MviStoreInfo);
            // Four entries, one for each IP/PORT key pair that ini_Van_Save writes. A store with
            // fewer than four entries would make ini_Van_Save throw IndexOutOfRangeException.
            MviDravezaInfo.SERVICE_INFO = new MviServiceInfo[4];
            MviNiceInfo = default(MviStoreInfo);
            MviNiceInfo.SERVICE_INFO = new MviServiceInfo[4];
            MviKiccInfo = default(MviStoreInfo);
            MviKiccInfo.SERVICE_INFO = new MviServiceInfo[4];
            MviDaouInfo = default(MviStoreInfo);
            MviDaouInfo.SERVICE_INFO = new MviServiceInfo[4];
            MviKsnetInfo = default(MviStoreInfo);
            MviKsnetInfo.SERVICE_INFO = new MviServiceInfo[4];
            MviSmartroInfo = default(MviStoreInfo);
            MviSmartroInfo.SERVICE_INFO = new MviServiceInfo[4];
            MviKOCESInfo = default(MviStoreInfo);
            MviKOCESInfo.SERVICE_INFO = new MviServiceInfo[4];
            MviKOVANInfo = default(MviStoreInfo);
            MviKOVANInfo.SERVICE_INFO = new MviServiceInfo[4];

            // Every array is sized to its field's SizeConst. DataDCC_DepositDate gets 8 bytes even
            // though its field carries no MarshalAs attribute, so that allocation is the only
            // place its length is set, and cls_TradeReq fills it over those 8 bytes.
            TradeReq = new req_trade()
            {
                Header_ID = 0x00,
                Command_ID = new byte[2],
                Data_Size = new byte[4],
                Data01_Monthly_02 = new byte[2],
                Data02_Amount_08 = new byte[8],
                Data03_Vat_08 = new byte[8],
                Data04_Tip_08 = new byte[8],
                Data05_OrgDate_06 = new byte[6],
                Data06_AapprovalNo_13 = new byte[13],
                Data07_TradeCode_01 = 0x00,
                Data08_PrintYN_01 = 0x00,
                Data09_CashID_20 = new byte[20],
                Data10_SignYN_01 = 0x00,
                Data11_SignFileName_120 = new byte[120],
                Data12_CatID_08 = new byte[8],
                Data13_TradeNum = new byte[6],
                Data14_TradeReqDate = new byte[8],
                Data15_TradeReqTime = new byte[6],
                Data16_OilInfo = new byte[14],
                Data17_ReaderType = 0x00,
                Data18_VanKeyYN = 0x00,
                Data19_VanKey = new byte[16],
                Data20_OilYN = 0x00,
                Data21_TicketNumber = new byte[2],
                Data22_BarcodeNumber = new byte[30],
                Data23_IssuerName = new byte[20],
                Data24_SKTGoodsCode = new byte[14],
                Data25_DiscountType = new byte[4],
                Data26_PinBlock_16 = new byte[16],
                Data27_PointType_02 = new byte[2],
                Data28_VoucherData_55 = new byte[55],
                Data29_PointAmt_08 = new byte[8],
                Data30_TokenYN_01 = 0x00,
                Data31_Token_32 = new byte[32],
                Data32_PointSaveType_01 = 0x00,
                DataDCC_CurrencyCode = new byte[2],
                DataDCC_DCCAuthType = new byte[2],
                DataDCC_LocalCode = new byte[3],
                DataDCC_LocalCodeNumber = new byte[3],
                DataDCC_LocalAmount = new byte[12],
                DataDCC_LocalAmountMinor = 0x00,
                DataDCC_ExchangeRate = new byte[9],
                DataDCC_ExchangeRateMinor = 0x00,
                DataDCC_InvertedRate = new byte[9],
                DataDCC_InvertedRateMinor = 0x00,
                DataDCC_InvertedRateDisplayUnit = 0x00,
                DataDCC_MarkupPercentage = new byte[8],
                DataDCC_MarkupPercentageDisplayUnit = 0x00,
                DataDCC_ServiceProvider = 0x00,
                DataDCC_DepositDate = new byte[8],
                DataDCC_MarkupPercentagePrintYN = 0x00,
                Lrc = 0x00
            };

            // TradeRes arrays match the SizeConst of each res_trade field. The response fields are
            // cleared by cls_TradeRes before reuse, so every array here must stay allocated for
            // the life of the instance.
            TradeRes = new res_trade()
            {
                Header_ID = 0x00,
                Command_ID = new byte[2],
                Data_Size = new byte[4],
                Data01_TerminalNo_08 = new byte[8],
                Data02_RespCode_04 = new byte[4],
                Data03_WCC_01 = 0x00,
                Data04_CardBin_06 = new byte[6],
                Data05_Monthly_02 = new byte[2],
                Data06_Amount_08 = new byte[8],
                Data07_Vat_08 = new byte[8],
                Data08_Tip_08 = new byte[8],
                Data09_balance_08 = new byte[8],
                Data10_AapprovalNo_13 = new byte[13],
                Data11_TradeDate_08 = new byte[8],
                Data12_OrgDate_06 = new byte[6],
                Data13_OrgAppNo_13 = new byte[13],
                Data14_PurchaseCD_02 = new byte[2],
                Data15_PurchaseNm_20 = new byte[20],
                Data16_IssueCD_02 = new byte[2],
                Data17_IssueNm_20 = new byte[20],
                Data18_CommerNo_20 = new byte[20],
                Data19_TradeSeqNo_06 = new byte[6],
                Data20_RespMsg1_40 = new byte[40],
                Data21_RespMsg2_80 = new byte[80],
                Data22_TradeNum_06 = new byte[6],
                Data23_TradeReqDate_08 = new byte[8],
                Data24_TradeReqTime_06 = new byte[6],
                Data25_VanKey_16 = new byte[16],
                Data26_BarcodeNumber_30 = new byte[30],
                Data27_ReceiptYN_01 = 0x00,
                Data28_Token_32 = new byte[32],
                Data29_GreenCardPoint_40 = new byte[40],
                Data30_CardCompanyTradeNum_12 = new byte[12],
                DataDCC_BrandGubun = 0x00,
                DataDCC_LocalCode = new byte[3],
                DataDCC_LocalCodeNumber = new byte[3],
                DataDCC_LocalAmount = new byte[12],
                DataDCC_LocalAmountMinor = 0x00,
                DataDCC_ExchangeRate = new byte[9],
                DataDCC_ExchangeRateMinor = 0x00,
                DataDCC_InvertedRate = new byte[9],
                DataDCC_InvertedRateMinor = 0x00,
                DataDCC_InvertedRateDisplayUnit = 0x00,
                DataDCC_MarkupPercentage = new byte[8],
                DataDCC_MarkupPercentageDisplayUnit = 0x00,
                DataDCC_ServiceProvider = 0x00,
                DataDCC_DCCAuthType = new byte[2],
                Lrc = 0x00
            };

            // Reader_Info's three arrays (10, 16 and 16 bytes) are zeroed in place by
            // IntegrityResult on failure and filled by cls_ReaderInfo. They are never reallocated,
            // so these lengths are the ones those methods use.
            Reader_Info = new init_reader() { rTerminalNo = new byte[10], rDIKno = new byte[16], rCertNo = new byte[16] };

            // These BLE defaults hold only until Load_Ini reads the BLE section. Load_Ini's
            // fallbacks for missing keys are the same values, so the state is consistent whether
            // or not the keys exist.
            gBLEChk = "0";
            gBLEReceipt = "0";
            gBLEPort = "0";
            gBLESpeed = "9600";
        }

        /// <summary>
        /// Returns the one shared object and creates it on the first read. Static members such as
        /// IntegrityResult reach instance state through this property, so the values they read must
        /// already have been loaded on this same object.
        /// </summary>
        public static ComMod Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ComMod();
                }
                return instance;
            }
        }

        #region[Class ComMod Of structure Define]

        /// <summary>
        /// 
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public class req_Unit
        {
            /// <summary>
            /// 
            /// </summary>
            public byte Header_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Command_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Spec_Size;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Tran_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
            public byte[] AddressNO1;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] AddressNO2;

            /// <summary>
            /// 
            /// </summary>
            public byte UIMode;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] TimeOut;

            /// <summary>
            /// 
            /// </summary>
            public byte SignYN;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 120)]
            public byte[] SignFileName;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] GroupCode;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] TitleMsg;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] SubTitleMsg;

            /// <summary>
            /// 
            /// </summary>
            public byte TwoTrackYN;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] SubTran_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Data_Size;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = UNIT_RECV_DATA_SIZE)]
            public byte[] data;

            /// <summary>
            /// 
            /// </summary>
            public byte Lrc;
            /// <summary>
            /// Runs whenever a req_Unit is created with new, so an instance made anywhere starts
            /// with every array at its SizeConst length and every single byte at 0x00. Being a
            /// class, UnitReq is shared by reference, unlike the struct message types, which are
            /// copied on assignment.
            /// </summary>
            public req_Unit()
            {
                Header_ID = 0x00;
                Command_ID = new byte[2];
                Spec_Size = new byte[4];
                Tran_ID = new byte[2];
                AddressNO1 = new byte[15];
                AddressNO2 = new byte[6];
                UIMode = 0x00;
                TimeOut = new byte[2];
                SignYN = 0x00;
                SignFileName = new byte[120];
                GroupCode = new byte[10];
                TitleMsg = new byte[80];
                SubTitleMsg = new byte[80];
                TwoTrackYN = 0x00;
                SubTran_ID = new byte[2];
                Data_Size = new byte[4];
                data = new byte[UNIT_RECV_DATA_SIZE];
                Lrc = 0x00;
            }

        }

        /// <summary>
        /// 
        /// </summary>
        public class data_Unit
        {
            /// <summary>
            /// Every string starts empty and SignDataLen starts at 0. Callers can therefore read
            /// Length or concatenate before any reader response has filled a field, without a null
            /// check.
            /// </summary>
            public int SignDataLen;
            public string SignData = "";
            public string PinData = "";
            public string EncryptTrack2Data = "";
            public string MacData = "";
            public string KSN = "";
            public string PMKIndex = "";
            public string CardType = "";
            public string EMVData = "";
            public string FallbackType = "";
            public string ReaderTid = "";
            public string Track3Data = "";
            public string CSN = "";
            public string IssuerCode = "";
            public string CashICEncryptData = "";
            public string SignPadCardRead = "";
        }


        /// <summary>
        /// 
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct req_trade
        {
            /// <summary>
            /// 
            /// </summary>
            public byte Header_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Command_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Data_Size;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Data01_Monthly_02;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data02_Amount_08;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data03_Vat_08;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data04_Tip_08;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Data05_OrgDate_06;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public byte[] Data06_AapprovalNo_13;

            /// <summary>
            /// 
            /// </summary>
            public byte Data07_TradeCode_01;

            /// <summary>
            /// 
            /// </summary>
            public byte Data08_PrintYN_01;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] Data09_CashID_20;

            /// <summary>
            /// 
            /// </summary>
            public byte Data10_SignYN_01;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 120)]
            public byte[] Data11_SignFileName_120;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data12_CatID_08;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Data13_TradeNum;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data14_TradeReqDate;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Data15_TradeReqTime;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] Data16_OilInfo;

            /// <summary>
            /// 
            /// </summary>
            public byte Data17_ReaderType;

            /// <summary>
            /// 
            /// </summary>
            public byte Data18_VanKeyYN;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Data19_VanKey;

            /// <summary>
            /// 
            /// </summary>
            public byte Data20_OilYN;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Data21_TicketNumber;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] Data22_BarcodeNumber;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] Data23_IssuerName;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 14)]
            public byte[] Data24_SKTGoodsCode;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Data25_DiscountType;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Data26_PinBlock_16;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Data27_PointType_02;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 55)]
            public byte[] Data28_VoucherData_55;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data29_PointAmt_08;

            /// <summary>
            /// 
            /// </summary>
            public byte Data30_TokenYN_01;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Data31_Token_32;

            /// <summary>
            /// 
            /// </summary>
            public byte Data32_PointSaveType_01;

            // DCC 관련

            /// <summary>
            /// 단말기 통화 ISO 코드 (2자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DataDCC_CurrencyCode;

            /// <summary>
            /// DCC 인증 타입 (2자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DataDCC_DCCAuthType;

            /// <summary>
            /// 현지 통화 ISO 코드 (3자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DataDCC_LocalCode;

            /// <summary>
            /// 현지 통화 코드 번호 (3자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DataDCC_LocalCodeNumber;

            /// <summary>
            /// 현지 금액 (12자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] DataDCC_LocalAmount;

            /// <summary>
            /// 현지 금액 Minor Unit (1자리)
            /// </summary>
            public byte DataDCC_LocalAmountMinor;

            /// <summary>
            /// 환율(9자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] DataDCC_ExchangeRate;

            /// <summary>
            /// 환율 Minor Unit (1자리)
            /// </summary>
            public byte DataDCC_ExchangeRateMinor;

            /// <summary>
            /// 역환율(9자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] DataDCC_InvertedRate;

            /// <summary>
            /// 역환율 Minor Unit (1자리)
            /// </summary>
            public byte DataDCC_InvertedRateMinor;

            /// <summary>
            /// 역환율 표시 단위(0. Value, 1. Percentage)
            /// </summary>
            public byte DataDCC_InvertedRateDisplayUnit;

            /// <summary>
            /// 수수료 (Markup Percentage) (8자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] DataDCC_MarkupPercentage;

            /// <summary>
            /// 수수료 표시 단위(0. Value, 1. Percentage)
            /// </summary>
            public byte DataDCC_MarkupPercentageDisplayUnit;

            /// <summary>
            /// Provider 구분 (0 : Yourpay, 1 : Next, 2 : 사용안함)
            /// </summary>
            public byte DataDCC_ServiceProvider;

            /// <summary>
            /// 환율 조회(DCC) 요청시 시간과 1분 기준으로 수수료 반영하도록
            /// 광고 플래그 추가
            /// </summary>
            public byte[] DataDCC_DepositDate;

            /// <summary>
            /// Markup Percentage 표시여부
            /// </summary>
            public byte DataDCC_MarkupPercentagePrintYN;

            /// <summary>
            /// 
            /// </summary>
            public byte Lrc;
        }

        /// <summary>
        /// 
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct res_trade
        {
            /// <summary>
            /// 
            /// </summary>
            public byte Header_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Command_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Data_Size;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data01_TerminalNo_08;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Data02_RespCode_04;

            /// <summary>
            /// 
            /// </summary>
            public byte Data03_WCC_01;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Data04_CardBin_06;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Data05_Monthly_02;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data06_Amount_08;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data07_Vat_08;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data08_Tip_08;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data09_balance_08;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public byte[] Data10_AapprovalNo_13;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data11_TradeDate_08;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Data12_OrgDate_06;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 13)]
            public byte[] Data13_OrgAppNo_13;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Data14_PurchaseCD_02;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] Data15_PurchaseNm_20;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Data16_IssueCD_02;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] Data17_IssueNm_20;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] Data18_CommerNo_20;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Data19_TradeSeqNo_06;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] Data20_RespMsg1_40;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] Data21_RespMsg2_80;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Data22_TradeNum_06;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] Data23_TradeReqDate_08;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Data24_TradeReqTime_06;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] Data25_VanKey_16;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
            public byte[] Data26_BarcodeNumber_30;

            /// <summary>
            /// 
            /// </summary>
            public byte Data27_ReceiptYN_01;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
            public byte[] Data28_Token_32;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            public byte[] Data29_GreenCardPoint_40;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] Data30_CardCompanyTradeNum_12;

            // DCC 관련

            /// <summary>
            /// 브랜드 구분
            /// </summary>
          
            public byte DataDCC_BrandGubun;

            /// <summary>
            /// 현지 통화 ISO 코드 (3자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DataDCC_LocalCode;

            /// <summary>
            /// 현지 통화 코드 번호 (3자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] DataDCC_LocalCodeNumber;

            /// <summary>
            /// 현지 금액 (12자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
            public byte[] DataDCC_LocalAmount;

            /// <summary>
            /// 현지 금액 Minor Unit (1자리)
            /// </summary>
            public byte DataDCC_LocalAmountMinor;

            /// <summary>
            /// 환율(9자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] DataDCC_ExchangeRate;

            /// <summary>
            /// 환율 Minor Unit (1자리)
            /// </summary>
            public byte DataDCC_ExchangeRateMinor;

            /// <summary>
            /// 역환율(9자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
            public byte[] DataDCC_InvertedRate;

            /// <summary>
            /// 역환율 Minor Unit (1자리)
            /// </summary>
            public byte DataDCC_InvertedRateMinor;

            /// <summary>
            /// 역환율 표시 단위(0. Value, 1. Percentage)
            /// </summary>
            public byte DataDCC_InvertedRateDisplayUnit;

            /// <summary>
            /// 수수료 (Markup Percentage) (8자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            public byte[] DataDCC_MarkupPercentage;

            /// <summary>
            /// 수수료 표시 단위(0. Value, 1. Percentage)
            /// </summary>
            public byte DataDCC_MarkupPercentageDisplayUnit;

            /// <summary>
            /// Provider 구분 (0 : Yourpay, 1 : Next, 2 : 사용안함)
            /// </summary>
            public byte DataDCC_ServiceProvider;

            /// <summary>
            /// DCC 인증 타입 (2자리)
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] DataDCC_DCCAuthType;

            /// <summary>
            /// 
            /// </summary>
            public byte Lrc;


        }


        /// <summary>
        /// 
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct res_Unit
        {

            /// <summary>
            /// 
            /// </summary>
            public byte Header_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Command_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Tran_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] SubTran_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Data_Size;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] resCode;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = UNIT_RECV_DATA_SIZE)]
            public byte[] data;
            /// <summary>
            /// bytData is a second UNIT_RECV_DATA_SIZE block between data and Lrc. With sequential
            /// layout and only byte fields, the res_Unit image is 1+2+2+2+4+4+2048+2048+1 = 4112
            /// bytes. Inserting or reordering any field shifts every later offset in the marshalled
            /// image.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = UNIT_RECV_DATA_SIZE)]
            public byte[] bytData;

            /// <summary>
            /// Lrc is the last byte of the image. cls_UnitRes sets it to the fill byte like every
            /// other field, so a cleared response never carries a stale check byte.
            /// </summary>
            public byte Lrc;

        }

        /// <summary>
        /// 
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct req_Cat
        {
            /// <summary>
            /// 
            /// </summary>
            public byte Header_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Command_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Spec_Size;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Tran_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
            public byte[] AddressNO1;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] AddressNO2;

            /// <summary>
            /// 
            /// </summary>
            public byte UIMode;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] TimeOut;

            /// <summary>
            /// 
            /// </summary>
            public byte SignYN;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 120)]
            public byte[] SignFileName;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] GroupCode;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] TitleMsg;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 80)]
            public byte[] SubTitleMsg;

            /// <summary>
            /// 
            /// </summary>
            public byte TwoTrackYN;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] SubTran_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Data_Size;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = UNIT_RECV_DATA_SIZE)]
            public byte[] data;

            /// <summary>
            /// 
            /// </summary>
            public byte Lrc;

        }

        /// <summary>
        /// 
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct res_Cat
        {

            /// <summary>
            /// 
            /// </summary>
            public byte Header_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Command_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Tran_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] SubTran_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Data_Size;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] resCode;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = UNIT_RECV_DATA_SIZE)]
            public byte[] data;

            /// <summary>
            /// 
            /// </summary>
            public byte Lrc;

        }

        /// <summary>
        /// 
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct req_Comm
        {
            /// <summary>
            /// 
            /// </summary>
            public byte Header_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Command_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Data_Size;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = UNIT_RECV_DATA_SIZE)]
            public byte[] data;

            /// <summary>
            /// 
            /// </summary>
            public byte Lrc;

        }

        /// <summary>
        /// 
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct res_Comm
        {

            /// <summary>
            /// 
            /// </summary>
            public byte Header_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
            public byte[] Command_ID;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public byte[] Data_Size;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public byte[] data;

            /// <summary>
            /// 
            /// </summary>
            public byte Lrc;

        }

        /// <summary>
        /// 
        /// </summary>
        [Serializable]
        [StructLayout(LayoutKind.Sequential)]
        public struct init_reader
        {
            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] rTerminalNo;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] rDIKno;

            /// <summary>
            /// 
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public byte[] rCertNo;

        }
        #endregion

        #region WK차이에 따른 복호화에 사용할 KEY
        /// <summary>
        /// Each marker is four bytes long and starts with 0x02, the same value as the STX constant.
        /// They are public static arrays without readonly, so any code can change their contents
        /// for the whole process.
        /// </summary>
        public static byte[] KEY_STOREDOWN_CATID = new byte[] { 0x02, 0x32, 0x30, 0x31 };		// STX 201	단말기 번호
        public static byte[] KEY_STOREDOWN_WK = new byte[] { 0x02, 0x31, 0x30, 0x39 };		// STX 109	WK
        public static byte[] KEY_STOREDOWN_NAME = new byte[] { 0x02, 0x32, 0x30, 0x34 };		// STX 204  상호명
        public static byte[] KEY_STOREDOWN_ADDRESS = new byte[] { 0x02, 0x32, 0x30, 0x35 };		// STX 205	주소
        public static byte[] KEY_STOREDOWN_CHIPNAME = new byte[] { 0x02, 0x32, 0x30, 0x36 };		// STX 206	칩제조사명
        public static byte[] KEY_STOREDOWN_PHONE = new byte[] { 0x02, 0x32, 0x31, 0x30 };		// STX 210	가맹점 전화번호
        public static byte[] KEY_STOREDOWN_MVIINFO = new byte[] { 0x02, 0x36, 0x30, 0x30 };		// STX 600	MVI정보
        public static byte[] KEY_STOREDOWN_DRAVEZA = new byte[] { 0x02, 0x36, 0x30, 0x31 };		// STX 601	KIS정보
        public static byte[] KEY_STOREDOWN_NICE = new byte[] { 0x02, 0x36, 0x30, 0x32 };		// STX 602	NICE정보
        public static byte[] KEY_STOREDOWN_KICC = new byte[] { 0x02, 0x36, 0x30, 0x33 };		// STX 603	KICC정보
        public static byte[] KEY_STOREDOWN_DAOU = new byte[] { 0x02, 0x36, 0x30, 0x34 };		// STX 604	DAOU정보
        public static byte[] KEY_STOREDOWN_KSNET = new byte[] { 0x02, 0x36, 0x30, 0x35 };		// STX 605	KSNET정보
        public static byte[] KEY_STOREDOWN_SMARTRO = new byte[] { 0x02, 0x36, 0x30, 0x36 };	// STX 606	SMARTRO정보
        public static byte[] KEY_STOREDOWN_KOCES = new byte[] { 0x02, 0x36, 0x30, 0x37 };		// STX 607	KOCES정보
        public static byte[] KEY_STOREDOWN_KOVAN = new byte[] { 0x02, 0x36, 0x30, 0x38 };		// STX 608	KOVAN정보

        /**
         * CommerInfo.ini에 추가 
         * @Comment 기존과 다르게 massive된 struct을 Class의 member로 선언하여 사용하게 되므로 기존 코딩방식에 의해 값이 신규초기화되어 저장되므로 
         *          사용하기에 제대로 된 값을 가져 올수 없어서 멤버변수로 선언후 Static으로 각 멤버변수에 값을 대입하여 사용한다.급한대로 Class 멤버변수
         */
        public static class commerInfo
        {
            /// <summary>
            /// Process-wide values for the current terminal, shared through this static class
            /// rather than through the singleton. CommerInfo_Load overwrites them from
            /// CommerInfo.ini and CommerInfo_Save writes them back. WK is held in plain form here
            /// and stored as XOR hex on disk.
            /// </summary>
            public static string CommNo = "";
            public static string SerialNo = "";
            public static string TermPass = "";
            public static string AgencyCode = "";
            /// <summary>
            /// CommerInfo_Load sets TID to the section it read. CommerInfo_Save uses its argument
            /// as the section name and does not write this value.
            /// </summary>
            public static string TID = "";
            public static string WK = "";
            public static string MerchantName = "";
            public static string MerchantAddress = "";
            public static string TelephoneNumber = "";
        }

        /// <summary>
        /// Managed Van Store Save Structure
        /// </summary>
        [Serializable]
        public struct MviStoreInfo
        {
            /// <summary>
            /// ini_Van_Save writes TID under the key CAT_ID, and writes WK and RATE under their own
            /// names. The key name CAT_ID therefore differs from this field's name.
            /// </summary>
            public string TID;                 // MVI 가맹본호
            public string WK;                  // MVI WK
            public string RATE;                // MVI 비율
            /// <summary>
            /// ini_Van_Save writes SERVICE_COUNT as decimal text. Load_Ini_MviCount reads that text
            /// back into gMviCount rather than into this field.
            /// </summary>
            public int SERVICE_COUNT;       
            /// <summary>
            /// ini_Van_Save reads indexes 0 to 3 of this array with no bounds check of its own.
            /// Both the singleton constructor and the struct constructor allocate exactly four
            /// entries.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public MviServiceInfo[] SERVICE_INFO;      // Vap Server Info
            /// <summary>
            /// C# structs of this era cannot declare a parameterless constructor, so this one takes
            /// an unused optional flag. Writing new MviStoreInfo() without an argument still gives
            /// the all-default struct with null strings; only an explicit argument, as in new
            /// MviStoreInfo(true), runs this body.
            /// </summary>
            public MviStoreInfo(bool NoReason = true)
            {
                TID = "";
                WK = "";
                RATE = "";
                SERVICE_COUNT = 0;
                SERVICE_INFO = new MviServiceInfo[4];
                // A new array of structs has null IP and PORT strings, so each entry is set to
                // empty explicitly. This lets every value ini_Van_Save writes be an empty string
                // rather than null.
                for(int i = 0 ; i < 4 ; i++)
                {
                   SERVICE_INFO[i].IP = "";
                   SERVICE_INFO[i].PORT = "";
                }
            }
        }
        /// <summary>
        /// Managed Van Server Information Structure
        /// </summary>
        public struct MviServiceInfo
        {
            /// <summary>
            /// Both values are kept as text, exactly as written to or read from MVIInfo.ini, port
            /// included; any numeric conversion happens in the consumer.
            /// </summary>
            public string IP;                  // Vap IP Address
            public string PORT;                // Vap Port
        }
        #endregion


        #region [DLL Function Define]
        /// <summary>
        /// 
        /// </summary>
        /// <param name="szSCRRandomNumber"></param>
        /// <returns></returns>
        [DllImport("kisposdll.dll", EntryPoint = "GF_SCRRandomNumber", CallingConvention = CallingConvention.Cdecl)]
        private static extern long GF_SCRRandomNumber(string szSCRRandomNumber);

        /// <summary>
        /// 
        /// </summary>
        /// <param name="szCSN"></param>
        /// <param name="szRND_POS"></param>
        /// <param name="szRND_Reader"></param>
        /// <param name="szMSK"></param>
        /// <returns></returns>
        [DllImport("kisposdll.dll", EntryPoint = "GF_SCRMakeMSK", CallingConvention = CallingConvention.Cdecl)]
        private static extern long GF_SCRMakeMSK(
                                                string szCSN,
                                                string szRND_POS,
                                                string szRND_Reader,
                                                string szMSK
                                               );

        /// <summary>
        /// 
        /// </summary>
        /// <param name="szMSK"></param>
        /// <param name="szRND_POS"></param>
        /// <param name="szRND_Reader"></param>
        /// <param name="szASK"></param>
        /// <returns></returns>
        [DllImport("kisposdll.dll", EntryPoint = "GF_SCRMakeASK", CallingConvention = CallingConvention.Cdecl)]
        private static extern long GF_SCRMakeASK(
                                                string szMSK,
                                                string szRND_POS,
                                                string szRND_Reader,
                                                string szASK
                                               );

        /// <summary>
        /// 
        /// </summary>
        /// <param name="szASK"></param>
        /// <param name="szEncryptData"></param>
        /// <param name="szRND_POS"></param>
        /// <returns></returns>
        [DllImport("kisposdll.dll", EntryPoint = "GF_SCRDecrypt", CallingConvention = CallingConvention.Cdecl)]
        private static extern long GF_SCRDecrypt(
                                                string szASK,
                                                string szEncryptData,
                                                string szRND_POS
                                                );

        /// <summary>
        /// 
        /// </summary>
        /// <param name="szASK"></param>
        /// <param name="szRND_POS"></param>
        /// <param name="szRND_Reader"></param>
        /// <param name="szEncryptData"></param>
        /// <returns></returns>
        [DllImport("kisposdll.dll", EntryPoint = "GF_SCREncyrpt", CallingConvention = CallingConvention.Cdecl)]
        private static extern long GF_SCREncyrpt(
                                               string szASK,
                                               string szRND_POS,
                                               string szRND_Reader,
                                               string szEncryptData
                                               );
        #endregion

        #region[constant variable]

        /// <summary>
        /// B : byte Mode , S : String  Mode
        /// </summary>
        public string UNIT_BYTE_MODE = "";

        /// <summary>
        /// Backing field for Instance. It stays null until the first read of that property.
        /// </summary>
        private static ComMod instance = null;

        //DB AnyLink Server Info
        public string gAnyLinkYN = "";

        //2024 KSN 보안강화
        public string gAnyLinkFailYN = "";
        public string gAnyLinkFailDate = "";

        /// <summary>
        /// SERVER_IP and the other SERVER_* endpoints are outputs of Set_ServerInfo, derived from
        /// the g* values that Load_Ini reads. Changing a g* value has no effect on them until
        /// Set_ServerInfo runs again.
        /// </summary>
        public string SERVER_IP = "";
        /// <summary>
        /// Load_Ini forces gServerYN to "Y" or "N". In Set_ServerInfo it chooses between configured
        /// and fixed endpoints. gServerIP and gServerPort are consulted only when it is "Y".
        /// </summary>
        public string gServerYN = "";
        public string gServerIP = "";
        public string gServerPort = "0";

        /// <summary>
        /// The POS download address and port come from the SERVER section. In the configured branch
        /// of Set_ServerInfo they also become the MVI download endpoint.
        /// </summary>
        public string gServerIP_PosDown = "";
        public string gServerPort_PosDown = "0";
        public string SERVER_IP_VANKEY = "";
        public string SERVER_IP_POSDOWN = "";
        public string SERVER_IP_MVI_POSDOWN = "";
        public string SERVER_IP_ANYLINK = "";
        /// <summary>
        /// The integrity endpoint is fixed by these initializers. Neither Load_Ini nor
        /// Set_ServerInfo assigns it.
        /// </summary>
        public string SERVER_IP_INTEGRITY = "203.0.113.63";

        /// <summary>
        /// The main, key and POS download ports are long, while the MVI download and AnyLink ports
        /// are int. Set_ServerInfo therefore casts to int when it copies between them.
        /// </summary>
        public long SERVER_PORT;
        public long SERVER_PORT_VANKEY;
        public long SERVER_PORT_POSDOWN;
        public int SERVER_PORT_MVI_POSDOWN;
        public int SERVER_PORT_ANYLINK;
        public int SERVER_PORT_INTEGRITY = 60107;

        /// <summary>
        /// When its key is absent, Load_Ini sets gMviAutoInfoDownYN to "Y". gMviYn defaults to
        /// empty instead, and an empty gMviYn selects the normal agent name in SetAgentName.
        /// </summary>
        public string gMviAutoInfoDownYN = "";
        public string gMviYn = "";
        /// <summary>
        /// Stays "1" by default, and Load_Ini also forces "1" when the stored value is empty.
        /// </summary>
        public string gMviSize = "1";
        public string gMviCode = "";
        public string gCommNo = "";
        /// <summary>
        /// These four round-trip through the CommerInfo section of AgndInfo.ini via Load_Ini and
        /// ini_Save. They are separate from the static commerInfo class, which lives in
        /// CommerInfo.ini.
        /// </summary>
        public string gTerminalNo = "";
        public string gTermPass = "";
        /// <summary>
        /// After Load_Ini this is always "0" or "1", because any other text is normalized to "1".
        /// </summary>
        public string gInitCheck = "";
        public string gSerialNo = "";
        /// <summary>
        /// Ports and speeds are kept as text. Load_Ini's fallbacks are "0" for every port and
        /// 115200, 57600 and 9600 for reader, sign pad and printer speeds.
        /// </summary>
        public string gReaderPort = "";
        public string gReaderSpeed = "";
        /// <summary>
        /// Both delays default to "20" in Load_Ini and are saved back unchanged by ini_Save.
        /// </summary>
        public string gIcDelayTime = "";
        public string gMsrDelayTime = "";
        public string gSignPadPort = "";
        public string gSignPadSpeed = "";
        public string gPrinterPort = "";
        public string gPrinterSpeed = "";
        public string gReaderComm = "";
        /// <summary>
        /// IntegrityResult logs this ID and clears it to empty when the integrity result is a
        /// failure.
        /// </summary>
        public string gReaderID = "";
        /// <summary>
        /// Clear_Buff empties this together with gReaderComm after resetting the message buffers.
        /// </summary>
        public string gCashID = "";
        /// <summary>
        /// ini_Load_Key_Date reads this and ini_Save_Key_Date writes it, as KeyDownDate in the
        /// Reader section.
        /// </summary>
        public string gDnDate = "";
        public string strOutSCRData = "";
        public string gCatID = "";
        /// <summary>
        /// BLE settings are read from and written to the BLE section. gBLEDongleTypeYn is
        /// normalized to "Y" or "N", while the others are kept as read.
        /// </summary>
        public string gBLEChk = "";
        public string gBLEReceipt = "";
        public string gBLEDongleTypeYn = "";
        public string gBLEPort = "";
        public string gBLESpeed = "";

        /// <summary>
        /// g2ndChkYN defaults to "N" and gAutoStart to "1". Both are stored without normalization,
        /// and gSaveDataYn is read but not saved by ini_Save.
        /// </summary>
        public string g2ndChkYN = "";
        public string gAutoStart = "";
        public string gSaveDataYn = "";

        /// <summary>
        /// The no-CVM flag defaults to "1" and the amount to "50000". Both are text exactly as
        /// stored in the NoCVM section.
        /// </summary>
        public string gChkNoCVM = "";
        public string gAmtNoCVM = "";
        public string gChkReaderUI = "";
        public string gChkSignUI = "";
        public string gChkFallback = "";
        /// <summary>
        /// Load_Ini keeps both conversion flags at "1" only for an exact "1"; every other value
        /// becomes "0".
        /// </summary>
        public string gChkReplyCodeConvert = "";
        public string gChkIssuerCodeConvert = "";
        /// <summary>
        /// Defaults to "1" when the key is absent, but any stored value other than "1" becomes "0".
        /// </summary>
        public string gHookYN = "";

        /// <summary>
        /// gChkCardMsg is kept as read, with default "0". The two message texts default to empty
        /// and are saved back by ini_Save.
        /// </summary>
        public string gChkCardMsg = "";
        public string gICMsg = "";
        public string gFallbackMsg = "";

        /// <summary>
        /// Load_Ini normalizes gChkSignMsg to "0" or "1". The four message lines are stored
        /// unchanged in the SignPad section.
        /// </summary>
        public string gChkSignMsg = "";
        public string gSignMsg1 = "";
        public string gSignMsg2 = "";
        public string gSignMsg3 = "";
        public string gSignMsg4 = "";

        public string gPinBlock = "";

        /// <summary>
        /// Starts true until Load_Ini reads TESTMODE/YN, where only an exact "Y" keeps it true.
        /// Set_ServerInfo and ServiceToStr both read it.
        /// </summary>
        public bool TestMode = true;

        /// <summary>
        /// Both are saved as "Y" or "N" by ini_Save and restored as true only for an exact "Y".
        /// </summary>
        public bool TMSAutoStart;
        public bool SocketAsync;

        public int gReaderSts;

        /// <summary>
        /// After Load_Ini this is either "Y" or "N"; any stored value other than "Y" becomes "N".
        /// </summary>
        public string gCertificationTest = "";

        /// <summary>
        /// Eight text slots, where slot i belongs to van code i + 1 in GetVanName. Load_Ini_MviRate
        /// refills them from MVIInfo.ini and Save_Ini_MviRate writes them back.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public string[] gMviRate = new string[8];

        /// <summary>
        /// Slot i holds the SERVICE_COUNT text of van code i + 1. Load_Ini_MviCount is the method
        /// here that fills it.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        public string[] gMviCount = new string[8];

        /// <summary>
        /// MVI TID
        /// </summary>
        public MviStoreInfo MviDravezaInfo;
        /// <summary>
        /// The eight stores follow GetVanName's order, codes 1 to 8. When gMviYn is "Y",
        /// ini_Mvi_Save writes each one under its own section.
        /// </summary>
        public MviStoreInfo MviNiceInfo;
        public MviStoreInfo MviKiccInfo;
        public MviStoreInfo MviDaouInfo;
        public MviStoreInfo MviKsnetInfo;
        public MviStoreInfo MviSmartroInfo;
        public MviStoreInfo MviKOCESInfo;
        public MviStoreInfo MviKOVANInfo;

        /// <summary>
        /// SetAgentName copies one of these two names into AGT_NAME, depending on gMviYn.
        /// </summary>
        public const string NOMAL_AGT_NAME = "DRAVEZA-NAGT1000";// ME(MULTIENC) - KeyIn Service Add(App - SubApp - Function)
        public const string MVI_AGT_NAME = "DRAVEZA-MVIAGT1101";// ME(MULTIENC) - KeyIn Service Add(App - SubApp - Function)
        /// <summary>
        /// AGT_NAME is null until SetAgentName runs. IntegrityResult calls PadLeft on it, so it
        /// must be set before any integrity result is logged.
        /// </summary>
        public string AGT_NAME; // 신버젼 Agent name
        
        /// <summary>
        /// 
        /// </summary>
        public const int UNIT_RECV_DATA_SIZE = 2048;


        public const int SCR_INTEGRITY_COUNT = 3;

        /// <summary>
        /// 
        /// </summary>
        public req_Comm CommReq;

        /// <summary>
        /// 
        /// </summary>
        public res_Comm CommRes;
        /// <summary>
        /// These buffers are struct fields, so writes through CatReq.X and CatRes.X change the
        /// stored value in place. A local copy shares the arrays, but its single-byte fields are
        /// separate.
        /// </summary>
        public req_Cat  CatReq;
        public res_Cat  CatRes;

        /// <summary>
        /// UnitReq is a class reference, while UnitRes is a struct. Reassigning UnitRes from a
        /// default struct would leave its arrays null, which is why cls_UnitRes checks data and
        /// bytData.
        /// </summary>
        public req_Unit UnitReq;
        public res_Unit UnitRes;
        public data_Unit UnitData;
        /// <summary>
        /// TradeReq and TradeRes are structs. Assigning them to a local copies the single-byte
        /// fields but shares every byte array with the field.
        /// </summary>
        public req_trade TradeReq;
        public res_trade TradeRes;
        /// <summary>
        /// Reader_Info is a struct field whose arrays are only filled in place and never replaced.
        /// </summary>
        public init_reader Reader_Info;

        /// <summary>
        /// Both start null and are set by Load_Ini. Every INI method builds its paths from
        /// DOC_PATH, so they need Load_Ini to have run first; Cert_Save is the exception, because
        /// it sets DOC_PATH itself.
        /// </summary>
        public string DOC_PATH;
        public string LOG_PATH;

        /// <summary>
        /// 
        /// </summary>
        public const byte NUL = 0x00;

        /// <summary>
        /// 
        /// </summary>
        public const byte STX = 0x02;

        /// <summary>
        /// 
        /// </summary>
        public const byte ETX = 0x03;

        /// <summary>
        /// 
        /// </summary>
        public const byte ACK = 0x06;

        /// <summary>
        /// 
        /// </summary>
        public const byte NAK = 0x15;

        /// <summary>
        /// 
        /// </summary>
        public const byte EOT = 0x04;

        /// <summary>
        /// 
        /// </summary>
        public const byte FS = 0x1C;

        /// <summary>
        /// 
        /// </summary>
        public const byte SP = 0x20;

        /// <summary>
        /// 
        /// </summary>
        public const int WM_BROADCAST = 0xFFFF;

        /// <summary>
        /// 
        /// </summary>
        public const int VANCODE_MAX_SIZE = 8;

        /// <summary>
        /// 
        /// </summary>
        public const string VANCODE_DRAVEZA = "01";

        /// <summary>
        /// 
        /// </summary>
        public const string VANCODE_NICE = "02";

        /// <summary>
        /// 
        /// </summary>
        public const string VANCODE_KICC = "03";

        /// <summary>
        /// 
        /// </summary>
        public const string VANCODE_DAOU = "04";

        /// <summary>
        /// 
        /// </summary>
        public const string VANCODE_KSNET = "05";

        /// <summary>
        /// 
        /// </summary>
        public const string VANCODE_SMARTRO = "06";

        /// <summary>
        /// 
        /// </summary>
        public const string VANCODE_KOCES = "07";

        /// <summary>
        /// 
        /// </summary>
        public const string VANCODE_KOVAN = "08";

        /// <summary>
        /// 
        /// </summary>
        public const int SERVICECODE_MAX_SIZE = 4;

        /// <summary>
        /// 
        /// </summary>
        public const int SERVICECODE_CREDIT = 0x1;

        /// <summary>
        /// 
        /// </summary>
        public const int SERVICECODE_CASH = 0x2;

        /// <summary>
        /// 
        /// </summary>
        public const int SERVICECODE_CASHIC = 0x3;

        /// <summary>
        /// 
        /// </summary>
        public const int SERVICECODE_SKP = 0x4;

        /// <summary>
        /// 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="Input"></param>
        /// <returns></returns>
        public static string XORDecryption(string key, string Input)
        {
            // Reverses XOREncryption. Input is read as consecutive two-digit hex pairs, and pair i
            // is XORed with a mask taken from the key character at index (i + 1) mod key length.
            // With an eight-character key, pairs 0 to 6 use key indexes 1 to 7 and pair 7 wraps to
            // index 0. A non-empty Input needs a non-empty key, because the modulo by key.Length
            // throws DivideByZeroException otherwise.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            uint t = 0;
            uint x = 0;
            string ss;

            // Input.Length / 2 is integer division, so a trailing odd digit is ignored: "41424"
            // gives two characters, and an empty Input gives an empty string without touching the
            // key.
            for (int i=0; i < (Input.Length/2); ++i) 
            { 
                // Base-16 conversion accepts upper- and lower-case digits. A pair with any other
                // character throws FormatException, which this method does not catch.
                t = Convert.ToUInt32(Input.Substring(2 * i, 2), 16);
                // The mask is Util.Val of one key character plus 48, the code of '0'. It must be
                // computed exactly as in XOREncryption, index rule included, or the round trip
                // fails.
                x = Convert.ToUInt32( Util.Val(key.Substring((i+1) % key.Length , 1)) + Convert.ToInt32('0') );
                // The cast to char keeps the low 16 bits. When both the pair and the mask are
                // below 256, the XOR gives back the original character.
                sb.Append((char)(t ^ x)); 
            }

            ss = sb.ToString();

            sb.Clear();

            return ss;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="key"></param>
        /// <param name="Input"></param>
        /// <returns></returns>
        public static string XOREncryption(string key, string Input)
        {
            // Turns each character of Input into at least two uppercase hex digits of (character
            // XOR mask), drawing the mask from the key exactly as XORDecryption does. A
            // five-character input therefore gives ten hex digits. CommerInfo_Save uses it with
            // the terminal number as key to store WK.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            uint x = 0;
            char c;
            string ss="";

            // An empty Input skips the loop and returns an empty string, and in that case the key
            // is never indexed.
            for (int i = 0; i < Input.Length; ++i)
            {
                c = Char.Parse(Input.Substring(i, 1));
                // Character i uses key index (i + 1) % key.Length, so the first character takes
                // the second key character and the last position of each cycle takes the first.
                x = Convert.ToUInt32(Util.Val(key.Substring((i + 1) % key.Length, 1)) + Convert.ToInt32('0'));

                // char XOR uint is computed as uint. "X2" sets a minimum of two digits, so a value
                // of 256 or more produces three or more digits. XORDecryption reads fixed
                // two-digit pairs, so the round trip needs every XOR value below 256.
                ss = (c ^ x).ToString("X2");

                sb.Append(ss);
            }

            ss = sb.ToString();

            sb.Clear();

            return ss;
        }

        /// <summary>
        /// Decrypts Base64 text with AES in CBC mode with PKCS7 padding, using the UTF-8 bytes of
        /// key as the key and a fixed IV of sixteen zero bytes, and returns the plaintext decoded
        /// as UTF-8. AES256Encryption uses the same settings, so text encrypted there with the same
        /// key comes back here. Every caught failure is logged with the ECEP tag and returns an
        /// empty string, which callers cannot tell apart from an empty plaintext.
        /// </summary>
        public static string AES256Decryption(string key, string Input)
        {
            string sStr = "";

            try
            {
                // RijndaelManaged with BlockSize 128 behaves as AES. Mode and padding must match
                // the encrypting side exactly.
                var aes = new System.Security.Cryptography.RijndaelManaged();
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                // Assigning Key sets the effective key size from the array length. KeySize 256
                // therefore holds only when key encodes to exactly 32 UTF-8 bytes, and a length
                // other than 16, 24 or 32 bytes makes the assignment throw CryptographicException.
                aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
                // The IV is sixteen zero bytes on both sides. Equal plaintexts under the same key
                // therefore give equal ciphertexts, and no IV is carried with the data.
                aes.IV = new byte[16];

                
                var decryptor = aes.CreateDecryptor();

                byte[] decrypted = null;

                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, decryptor, CryptoStreamMode.Write))
                    {
                        // The Base64 decode runs inside the CryptoStream block. Invalid Base64
                        // raises FormatException and a null Input raises ArgumentNullException,
                        // and both are caught below.
                        var encrypted = System.Convert.FromBase64String(Input);
                        cs.Write(encrypted, 0, encrypted.Length);
                    }

                    // Read only after the inner using ends, because disposing the CryptoStream
                    // writes the final block and strips the padding. MemoryStream.ToArray still
                    // works after the CryptoStream has closed the stream.
                    decrypted = ms.ToArray();
                }

                // Encoding.UTF8 replaces invalid byte sequences with U+FFFD instead of throwing,
                // so a wrong key that happens to pass the padding check yields garbled text rather
                // than an error.
                sStr = System.Text.Encoding.UTF8.GetString(decrypted);

                aes.Dispose();
            }
            catch (PathTooLongException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[PathTooLongException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (DirectoryNotFoundException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[DirectoryNotFoundException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (IOException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[IOException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (UnauthorizedAccessException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[UnauthorizedAccessException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (ArgumentNullException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[ArgumentNullException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (System.Text.DecoderFallbackException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[DecoderFallbackException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (ArgumentException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[ArgumentException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (NotSupportedException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[NotSupportedException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (FormatException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[FormatException] : {0}", pExc.Message.ToString()), "ECEP"); }

            // A CryptographicException, for example from a wrong key or damaged padding, is not in
            // the catch list and reaches the caller. Each listed exception ends here with an empty
            // result.
            return sStr;
        }

        /// <summary>
        /// Encodes Input as UTF-8 and delegates to the byte overload, so both overloads give the
        /// same Base64 for the same characters.
        /// </summary>
        public static string AES256Encryption(string key, string Input)
        {
            return AES256Encryption(key, System.Text.Encoding.UTF8.GetBytes(Input));
        }

        /// <summary>
        /// Encrypts raw bytes with the same settings as AES256Decryption and returns Base64. Even
        /// an empty array produces one full 16-byte padding block, which is 24 Base64 characters.
        /// Unlike in decryption, CryptographicException is caught here, including one caused by a
        /// key of invalid length, and the result is then empty.
        /// </summary>
        public static string AES256Encryption(string key, byte[] Input)
        {
            string sStr = "";

             try
             {
                var aes = new System.Security.Cryptography.RijndaelManaged();
                aes.KeySize = 256;
                aes.BlockSize = 128;
                aes.Mode = System.Security.Cryptography.CipherMode.CBC;
                aes.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
                // Same key rule as in AES256Decryption: the key must encode to 16, 24 or 32 bytes,
                // and only 32 bytes gives AES-256.
                aes.Key = System.Text.Encoding.UTF8.GetBytes(key);
                aes.IV = new byte[16];

                    // The encryptor is created with the Key and IV just assigned, so the zero IV
                    // is used on this side too.
                    var encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                    byte[] xBuff = null;
                    using (var ms = new System.IO.MemoryStream())
                    {
                        using (var cs = new CryptoStream(ms, encryptor, CryptoStreamMode.Write))
                        {
                            byte[] src = Input;
                            cs.Write(src, 0, src.Length);
                        }
                        xBuff = ms.ToArray();
                    }

                    // For n ciphertext bytes the output has 4 × ceil(n / 3) characters. For
                    // example, a 20-byte input pads to 32 bytes and encodes to 44 characters.
                    sStr = Convert.ToBase64String(xBuff);
                    aes.Dispose();
            }
            catch (PathTooLongException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[PathTooLongException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (DirectoryNotFoundException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[DirectoryNotFoundException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (IOException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[IOException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (UnauthorizedAccessException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[UnauthorizedAccessException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (ArgumentNullException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[ArgumentNullException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (System.Text.DecoderFallbackException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[DecoderFallbackException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (ArgumentException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[ArgumentException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (NotSupportedException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[NotSupportedException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (FormatException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[FormatException] : {0}", pExc.Message.ToString()), "ECEP"); }
            catch (CryptographicException pExc) { VanMod.call_agent_log_print_rtn(String.Format("[CryptographicException] : {0}", pExc.Message.ToString()), "ECEP"); }

            return sStr;
        }

        #endregion

        #region[public constant function implement]
        /// <summary>
        /// 
        /// </summary>
        public void ini_Save()
        {
            
            // Writes the in-memory reader, sign pad, printer, message, BLE and mode settings into
            // AgndInfo.ini under DOC_PATH. If the folder or file is missing, it creates them and
            // calls itself again, so the writes go only to a file that exists. The path is
            // DOC_PATH with a backslash and the file name appended, and DOC_PATH must already be
            // set, normally by Load_Ini.
            string Path = Util.StringFormat("{0}{1}", DOC_PATH, "\\AgndInfo.ini");

            // Both checks must pass before any write. Load_Ini reads these same section and key
            // names, so renaming a key on one side needs the same change on the other.
            if (Directory.Exists(DOC_PATH) && File.Exists(Path))
            {
                Util.SetIniValue("CommerInfo", "CommNo", gCommNo, Path);
                Util.SetIniValue("CommerInfo", "TerminalNo", gTerminalNo, Path);
                Util.SetIniValue("CommerInfo", "TermPass", gTermPass, Path);
                Util.SetIniValue("CommerInfo", "SerialNo", gSerialNo, Path);
                Util.SetIniValue("Reader", "Port", gReaderPort, Path);
                Util.SetIniValue("Reader", "Speed", gReaderSpeed, Path);
                Util.SetIniValue("CommerInfo", "IcDelaySec", gIcDelayTime, Path);
                Util.SetIniValue("CommerInfo", "MsrDelaySec", gMsrDelayTime, Path);
                Util.SetIniValue("SignPad", "Port", gSignPadPort, Path);
                Util.SetIniValue("SignPad", "Speed", gSignPadSpeed, Path);
                Util.SetIniValue("Printer", "Port", gPrinterPort, Path);
                Util.SetIniValue("Printer", "Speed", gPrinterSpeed, Path);

                // These values are stored as the text held in memory, without normalization.
                // Load_Ini normalizes some of them when reading them back.
                Util.SetIniValue("NoCVM", "YN", gChkNoCVM, Path);
                Util.SetIniValue("NoCVM", "AMT", gAmtNoCVM, Path);
                Util.SetIniValue("Reader", "YNUI", gChkReaderUI, Path);
                Util.SetIniValue("SignPad", "YNUI", gChkSignUI, Path);
                Util.SetIniValue("Reader", "YNFallback", gChkFallback, Path);

                Util.SetIniValue("Reader", "CardMsgConvert", gChkCardMsg, Path);
                Util.SetIniValue("Reader", "ICMsg", gICMsg, Path);
                Util.SetIniValue("Reader", "FallbackMsg", gFallbackMsg, Path);

                Util.SetIniValue("Reader", "2ndYN", g2ndChkYN, Path);

                Util.SetIniValue("SignPad", "SignMsgConvert", gChkSignMsg, Path);
                Util.SetIniValue("SignPad", "SignMsg1", gSignMsg1, Path);
                Util.SetIniValue("SignPad", "SignMsg2", gSignMsg2, Path);
                Util.SetIniValue("SignPad", "SignMsg3", gSignMsg3, Path);
                Util.SetIniValue("SignPad", "SignMsg4", gSignMsg4, Path);

                Util.SetIniValue("CommerInfo", "YNReplyCodeConvert", gChkReplyCodeConvert, Path);
                Util.SetIniValue("CommerInfo", "YNIssuerCodeConvert", gChkIssuerCodeConvert, Path);
                Util.SetIniValue("CommerInfo", "InitCheck", gInitCheck, Path);
                Util.SetIniValue("CommerInfo", "HOOKYN", gHookYN, Path);
                Util.SetIniValue("CommerInfo", "AutoStart", gAutoStart, Path);

                // BLE values are stored as held. The PADTYPE key written just below keeps the
                // dongle type as "Y" or "N".
                Util.SetIniValue("BLE", "YN", gBLEChk, Path);
                Util.SetIniValue("BLE", "ReceiptYN", gBLEReceipt, Path);

                Util.SetIniValue("BLE", "Port", gBLEPort, Path);
                Util.SetIniValue("BLE", "Speed", gBLESpeed, Path);

                //커스터마이징 PADTYPE N: 기계식, Y: 전자식
                Util.SetIniValue("BLE", "PADTYPE", gBLEDongleTypeYn, Path);

                // Stored as "Y" or "N". Load_Ini maps exactly "Y" back to true and anything else
                // to false.
                Util.SetIniValue("TESTMODE", "YN", TestMode ? "Y" : "N", Path);

                Util.SetIniValue("TESTMODE", "YNSocketAsync", SocketAsync ? "Y" : "N", Path);
                Util.SetIniValue("COMMON", "TMSAutoStart", TMSAutoStart ? "Y" : "N", Path);
            }
            else
            {
                // Creates DOC_PATH when missing; CreateDirectory also creates any missing parent
                // folders.
                if (!Directory.Exists(DOC_PATH))
                {
                    Directory.CreateDirectory(DOC_PATH);
                }

                if (!File.Exists(Path))
                {
                    // File.Create returns an open stream. Disposing it at once releases the handle
                    // so the INI writes in the next call can open the file.
                    File.Create(Path).Dispose();
                }

                // The repeat call finds the folder and file present, takes the first branch and
                // performs the writes.
                ini_Save();
            }
        }


        /// <summary>
        /// 
        /// </summary>
        public void ini_Van_Save( string vanName , MviStoreInfo vanData )
        {
            // Writes one store record into the section vanName of MVIInfo.ini. The four
            // SERVICE_INFO entries go to IP/PORT, IP_CASH/PORT_CASH, IP_CASHIC/PORT_CASHIC and
            // IP_SKP/PORT_SKP, in the order of SERVICECODE_CREDIT to SERVICECODE_SKP (1 to 4), so
            // entry index = service code − 1. Unlike ini_Save, it neither checks nor creates the
            // folder or file; ini_Mvi_Save creates them before calling it.
            string Path = Util.StringFormat("{0}{1}", DOC_PATH, "\\MVIInfo.ini");

            Util.SetIniValue(vanName, "CAT_ID", vanData.TID, Path);
            Util.SetIniValue(vanName, "RATE", vanData.RATE, Path);
            // SERVICE_COUNT is written as decimal text, for example "2"; Load_Ini_MviCount reads
            // it back as a string.
            Util.SetIniValue(vanName, "SERVICE_COUNT", vanData.SERVICE_COUNT.ToString(), Path);
            // vanData is a copy of the struct, but its SERVICE_INFO array is the caller's array by
            // reference. Fewer than four entries makes these reads throw IndexOutOfRangeException.
            Util.SetIniValue(vanName, "IP", vanData.SERVICE_INFO[0].IP, Path);
            Util.SetIniValue(vanName, "PORT", vanData.SERVICE_INFO[0].PORT, Path);
            Util.SetIniValue(vanName, "IP_CASH", vanData.SERVICE_INFO[1].IP, Path);
            Util.SetIniValue(vanName, "PORT_CASH", vanData.SERVICE_INFO[1].PORT, Path);
            Util.SetIniValue(vanName, "IP_CASHIC", vanData.SERVICE_INFO[2].IP, Path);
            Util.SetIniValue(vanName, "PORT_CASHIC", vanData.SERVICE_INFO[2].PORT, Path);
            Util.SetIniValue(vanName, "IP_SKP", vanData.SERVICE_INFO[3].IP, Path);
            Util.SetIniValue(vanName, "PORT_SKP", vanData.SERVICE_INFO[3].PORT, Path);

            Util.SetIniValue(vanName, "WK", vanData.WK, Path);
        }
            


        /// <summary>
        /// Saves the MVI flag and agency code into AgndInfo.ini. For each of the eight van sections
        /// it then writes either the matching stored record, when gMviYn is "Y", or an empty
        /// record. It does nothing when DOC_PATH is missing; otherwise it first creates whichever
        /// file is missing, because ini_Van_Save does not.
        /// </summary>
        public void ini_Mvi_Save(string AgencyCode)
        {
            string Path = Util.StringFormat("{0}{1}", DOC_PATH, "\\AgndInfo.ini");
            string Path2 = Util.StringFormat("{0}{1}", DOC_PATH, "\\MVIInfo.ini");

            if (Directory.Exists(DOC_PATH))
            {
                if (!File.Exists(Path))
                {
                    File.Create(Path).Dispose();
                }

                if (!File.Exists(Path2))
                {
                    File.Create(Path2).Dispose();
                }

                // Any exception during these writes is treated as fatal. It is logged, a message
                // box is shown, a process is ended by name and the application exits.
                try
                {

                    Util.SetIniValue("MVI", "MVI_YN", gMviYn, Path);
                    Util.SetIniValue("MVI", "AGENCY_CODE", AgencyCode, Path);

                    // Only an exact "Y" selects the stored records. Every other value, empty
                    // included, writes empty values into all eight sections.
                    if (gMviYn.Equals("Y"))
                    {
                        ini_Van_Save("DRAVEZA", MviDravezaInfo);
                        ini_Van_Save("NICE", MviNiceInfo);
                        ini_Van_Save("KICC", MviKiccInfo);
                        ini_Van_Save("DAOU", MviDaouInfo);
                        ini_Van_Save("KSNET", MviKsnetInfo);
                        ini_Van_Save("SMARTRO", MviSmartroInfo);
                        ini_Van_Save("KOCES", MviKOCESInfo);
                        ini_Van_Save("KOVAN", MviKOVANInfo);
                    }
                    else
                    {
                        // The explicit argument makes the struct constructor run, so every string
                        // is empty rather than null. One instance serves all eight sections,
                        // because ini_Van_Save only reads from it.
                        MviStoreInfo info = new MviStoreInfo(true);
                        ini_Van_Save("DRAVEZA", info);
                        ini_Van_Save("NICE", info);
                        ini_Van_Save("KICC", info);
                        ini_Van_Save("DAOU", info);
                        ini_Van_Save("KSNET", info);
                        ini_Van_Save("SMARTRO", info);
                        ini_Van_Save("KOCES", info);
                        ini_Van_Save("KOVAN", info);
                    }
                }
                catch (Exception ex)
                {
                    VanMod.call_agent_log_print_rtn("InfoSaveError : " + ex.Message.ToString(), "ECEP");
                    MessageBox.Show("정보저장에 실패하였습니다.\n 재실행 후 다시 등록하여주시기 바랍니다.");
                    Util.KillProcess("DRAVEZA-NAGTM.exe");
                    Application.Exit();
                }
            }

        }

        /// <summary>
        /// Saves gDnDate as KeyDownDate in the Reader section, and only when AgndInfo.ini already
        /// exists. Unlike ini_Save, it never creates the folder or file.
        /// </summary>
        public void ini_Save_Key_Date()
        {
            string Path = Util.StringFormat("{0}{1}", DOC_PATH, "\\AgndInfo.ini");

            if (Directory.Exists(DOC_PATH) && File.Exists(Path))
            {
                Util.SetIniValue("Reader", "KeyDownDate", gDnDate, Path);
            }
        }

        public void ini_Load_Key_Date()
        {
            string Path = Util.StringFormat("{0}{1}", DOC_PATH, "\\AgndInfo.ini");

            if (Directory.Exists(DOC_PATH) && File.Exists(Path))
            {
                // When the folder or file is missing, gDnDate keeps its previous value. Otherwise
                // the stored value replaces it, and a missing key gives an empty string.
                gDnDate = Util.GetIniValue("Reader", "KeyDownDate", "", ref Path);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool Sch_CatID( string cid )
        {
            // Returns true when cid occurs anywhere inside the CATID value of the CATS section.
            // This is a substring test: cid "1234" matches a stored "A12345B", and an empty cid
            // matches any stored value. A null cid, a missing folder or a missing file all give
            // false.
            bool result = false;
            string Path = Util.StringFormat("{0}{1}", DOC_PATH, "\\AgndInfo.ini");

            if (Directory.Exists(DOC_PATH) && File.Exists(Path))
            {
                string TempCatId = Util.GetIniValue("CATS", "CATID", string.Empty, ref Path);
                result = cid != null && TempCatId.Contains(cid);
            }
            return result;
        }

        /// <summary>
        /// Returns 1 when the file exists and 0 otherwise. File.Exists returns false for a null or
        /// invalid path rather than throwing, so such a path gives 0.
        /// </summary>
        public long ExistFile(string FilePath)
        {
            if (File.Exists(FilePath)) return 1; else return 0;
        }

        /// <summary>
        /// Same 1/0 convention as ExistFile, applied to folders.
        /// </summary>
        public long ExistFolder(string FolderPath)
        {
            if (Directory.Exists(FolderPath)) return 1; else return 0;
        }

        /// <summary>
        /// Copies srcPath over dstPath, replacing any existing file, then returns
        /// ExistFile(dstPath). The destination comes first in the argument list. File.Copy throws
        /// when the source is missing or the destination folder does not exist, and nothing here
        /// catches that, so Load_Ini creates DOC_PATH before calling it.
        /// </summary>
        public long CopyFile(string dstPath, string srcPath)
        {
            File.Copy(srcPath, dstPath, true);
            return ExistFile(dstPath);
        }

        /// <summary>
        /// Maps van code 1 to 8 to the section name used in MVIInfo.ini; these are the numeric
        /// counterparts of the VANCODE_* strings "01" to "08". Any other code, 0 included, returns
        /// an empty string. The MVI rate and count methods call it with index + 1, so array slot 0
        /// belongs to code 1.
        /// </summary>
        public string GetVanName(int vanCode)
        {
            string vanName = "";
            switch (vanCode)
            {
                case 0x01:
                    vanName = "DRAVEZA";
                    break;
                case 0x02:
                    vanName = "NICE";
                    break;
                case 0x03:
                    vanName = "KICC";
                    break;
                case 0x04:
                    vanName = "DAOU";
                    break;
                case 0x05:
                    vanName = "KSNET";
                    break;
                case 0x06:
                    vanName = "SMARTRO";
                    break;
                case 0x07:
                    vanName = "KOCES";
                    break;
                case 0x08:
                    vanName = "KOVAN";
                    break;
            }
            return vanName;
        }

        /// <summary>
        /// Fills gMviRate from the RATE key of each van section in MVIInfo.ini, with slot i taking
        /// section GetVanName(i + 1). When the folder or file is missing, the array keeps its
        /// current contents.
        /// </summary>
        public void Load_Ini_MviRate()
        {
            string Path = Util.StringFormat("{0}{1}", DOC_PATH, "\\MVIInfo.ini");
            int i = 0;

            if (Directory.Exists(DOC_PATH) && File.Exists(Path))
            {
                for (i = 0; i < gMviRate.Length; i++)
                {
                    gMviRate[i] = string.Empty;
                    gMviRate[i] = "0";
                }

                // The second loop overwrites every slot with the lookup result, whose default is
                // empty, so a section without RATE ends as an empty string. gMviRate has eight
                // slots, matching GetVanName's eight codes.
                for (i = 0; i < gMviRate.Length; i++)
                {
                    gMviRate[i] = Util.GetIniValue(GetVanName(i + 1), "RATE", string.Empty, ref Path);
                }
            }
        }
        /// <summary>
        /// Writes each gMviRate slot back as the RATE of its van section, and only when MVIInfo.ini
        /// already exists.
        /// </summary>
        public void Save_Ini_MviRate()
        {
            string Path = Util.StringFormat("{0}{1}", DOC_PATH, "\\MVIInfo.ini");
            int i = 0;

            if (Directory.Exists(DOC_PATH) && File.Exists(Path))
            {
                for (i = 0; i < gMviRate.Length; i++)
                {
                    Util.SetIniValue(GetVanName(i + 1), "RATE", gMviRate[i], Path);
                }
            }
        }

        /// <summary>
        /// Same pattern as Load_Ini_MviRate, reading SERVICE_COUNT into gMviCount. A section
        /// lacking the key ends as an empty string after the lookup.
        /// </summary>
        public void Load_Ini_MviCount()
        {
            string Path = Util.StringFormat("{0}{1}", DOC_PATH, "\\MVIInfo.ini");
            int i = 0;

            if (Directory.Exists(DOC_PATH) && File.Exists(Path))
            {
                for (i = 0; i < gMviCount.Length; i++)
                {
                    gMviCount[i] = "0";
                }

                for (i = 0; i < gMviCount.Length; i++)
                {
                    gMviCount[i] = Util.GetIniValue(GetVanName(i + 1), "SERVICE_COUNT", string.Empty, ref Path);
                }
            }
        }
        /// <summary>
        /// Reads only the first service entry (IP and PORT) of the first store, with a local
        /// default IP and a port of "0". The other stores and entries 1 to 3 are not loaded here.
        /// SetAgentName calls it when MVI is on.
        /// </summary>
        public void Load_Ini_MviServer()
        {
            string Path = Util.StringFormat("{0}{1}", DOC_PATH, "\\MVIInfo.ini"); ;

            if (Directory.Exists(DOC_PATH) && File.Exists(Path))
            {
                // The assignment goes through the SERVICE_INFO array reference, so it needs the
                // four-entry array that the constructor allocated.
                MviDravezaInfo.SERVICE_INFO[0].IP = Util.GetIniValue("DRAVEZA", "IP", "127.0.0.1", ref Path);
                MviDravezaInfo.SERVICE_INFO[0].PORT = Util.GetIniValue("DRAVEZA", "PORT", "0", ref Path);
            }

        }

        /// <summary>
        /// Chooses AGT_NAME from gMviYn. An exact "Y" picks the MVI name and loads the first MVI
        /// server entry; anything else picks the normal name. Load_Ini calls it right after reading
        /// MVI_YN, and it must run before IntegrityResult, which pads AGT_NAME.
        /// </summary>
        public void SetAgentName()
        {
            if (gMviYn.Equals("Y"))
            {
                AGT_NAME = MVI_AGT_NAME;
                Load_Ini_MviServer();
            }
            else
            {
                AGT_NAME = NOMAL_AGT_NAME;
            }
        }


        /// <summary>
        /// Startup loader. It sets LOG_PATH and DOC_PATH, makes sure AgndInfo.ini exists in
        /// DOC_PATH by copying it from the program folder when possible, and then reads every
        /// setting into the g* fields, normalizing several flags. Order matters: SetAgentName
        /// follows the MVI_YN read, and Set_ServerInfo follows the reads of the SERVER and TESTMODE
        /// values it derives endpoints from.
        /// </summary>
        public void Load_Ini()
        {
            // LOG_PATH is set before the first log call below, and DOC_PATH before any path is
            // built from it.
            LOG_PATH = Instance.GetLogPath();
            DOC_PATH = GetInfoPath();

            VanMod.call_agent_log_print_rtn("Load_Ini", "STAT");

            // Built with Path.Combine, while the save methods append a backslash and the file name
            // directly. Both give the same file when DOC_PATH has no trailing separator.
            string Path = System.IO.Path.Combine(DOC_PATH,"AgndInfo.ini");

            // When the file is missing, a copy from the running assembly's folder is tried. If
            // that copy is also absent, the reads below still run against this path.
            if (!File.Exists(Path))
            {
                VanMod.call_agent_log_print_rtn(string.Format("AgndInfo.ini file not find (Path : {0})", Path), "STAT");

                // The fallback source is the folder holding the running assembly, found through
                // Assembly.Location.
                string strPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "AgndInfo.ini"); //2021.03.02 현재 프로그램 경로로 변경
                if (File.Exists(strPath))
                {
                    // CreateDirectory succeeds when the folder already exists. It has to come
                    // before the copy, because File.Copy does not create a destination folder.
                    Directory.CreateDirectory(DOC_PATH);
                    // CopyFile returns 0 when the destination is absent after the copy. A message
                    // box then reports the failure, and loading continues with whatever the path
                    // holds.
                    if (CopyFile(Path, strPath) == 0)
                    {
                        MessageBox.Show(null, "설정파일 복사 실패", "", MessageBoxButtons.OK);
                    }
                    else
                    {
                        string TempTerminalNo = Util.GetIniValue("CommerInfo", "TerminalNo", string.Empty, ref Path);
                        string TempWK = Util.GetIniValue("CommerInfo", "WK", string.Empty, ref strPath);
                        Util.SetIniValue("CommerInfo", "WK", TempWK, Path);
                    }
                }
            }

            // Both MVI reads come before SetAgentName, which decides the agent name from gMviYn.
            gMviAutoInfoDownYN = Util.GetIniValue("MVI", "AUTO_INFODOWN", "Y", ref Path);
            gMviYn = Util.GetIniValue("MVI", "MVI_YN", string.Empty, ref Path);

            SetAgentName();

            gMviSize = Util.GetIniValue("MVI", "MVI_COUNT", "1", ref Path);
            // An empty stored count becomes "1".
            if (gMviSize.Length <= 0 || gMviSize.Equals(string.Empty)) gMviSize = "1";

            gMviCode = Util.GetIniValue("MVI", "AGENCY_CODE", "", ref Path);
            if (gMviCode.Length <= 0 || gMviCode.Equals(string.Empty)) gMviCode = "";

            gCertificationTest = Util.GetIniValue("CommerInfo", "CERT_YN", "N", ref Path);
            // Only an exact "Y" stays; "y", "yes" or an empty value all become "N".
            if (!gCertificationTest.Equals("Y")) gCertificationTest = "N";

            gCommNo = Util.GetIniValue("CommerInfo", "CommNo", string.Empty, ref Path);
            gTerminalNo = Util.GetIniValue("CommerInfo", "TerminalNo", string.Empty, ref Path);
            gTermPass = Util.GetIniValue("CommerInfo", "TermPass", string.Empty, ref Path);
            gSerialNo = Util.GetIniValue("CommerInfo", "SerialNo", string.Empty, ref Path);

            gInitCheck = Util.GetIniValue("CommerInfo", "InitCheck", "1", ref Path);
            // Any value other than "0" becomes "1", so "2" or an empty string both read as 1.
            if (!gInitCheck.Equals("0")) gInitCheck = "1";

            gChkReplyCodeConvert = Util.GetIniValue("CommerInfo", "YNReplyCodeConvert", "0", ref Path);
            // Conversion is on only for an exact "1"; every other value is stored as "0".
            if (!gChkReplyCodeConvert.Equals("1")) gChkReplyCodeConvert = "0";

            gChkIssuerCodeConvert = Util.GetIniValue("CommerInfo", "YNIssuerCodeConvert", "0", ref Path);
            if (!gChkIssuerCodeConvert.Equals("1")) gChkIssuerCodeConvert = "0";

            gHookYN = Util.GetIniValue("CommerInfo", "HOOKYN", "1", ref Path);
            // Defaults to "1" when absent, but any stored value other than "1" becomes "0".
            if (!gHookYN.Equals("1")) gHookYN = "0";

            gReaderPort = Util.GetIniValue("Reader", "Port", "0", ref Path);
            // Speed and delay defaults apply only when a key is absent; a present but odd value is
            // kept as text.
            gReaderSpeed = Util.GetIniValue("Reader", "Speed", "115200", ref Path);
            gIcDelayTime = Util.GetIniValue("CommerInfo", "IcDelaySec", "20", ref Path);
            gMsrDelayTime = Util.GetIniValue("CommerInfo", "MsrDelaySec", "20", ref Path);
            gSignPadPort = Util.GetIniValue("SignPad", "Port", "0", ref Path);
            gSignPadSpeed = Util.GetIniValue("SignPad", "Speed", "57600", ref Path);
            gPrinterPort = Util.GetIniValue("Printer", "Port", "0", ref Path);
            gPrinterSpeed = Util.GetIniValue("Printer", "Speed", "9600", ref Path);

            // The NoCVM flag and amount default to "1" and "50000" and are kept as read.
            gChkNoCVM = Util.GetIniValue("NoCVM", "YN", "1", ref Path);
            gAmtNoCVM = Util.GetIniValue("NoCVM", "AMT", "50000", ref Path);
            gChkReaderUI = Util.GetIniValue("Reader", "YNUI", "1", ref Path);
            gChkSignUI = Util.GetIniValue("SignPad", "YNUI", "1", ref Path);
            gChkFallback = Util.GetIniValue("Reader", "YNFallback", "1", ref Path);

            gChkCardMsg = Util.GetIniValue("Reader", "CardMsgConvert", "0", ref Path);
            gICMsg = Util.GetIniValue("Reader", "ICMsg", string.Empty, ref Path);
            gFallbackMsg = Util.GetIniValue("Reader", "FallbackMsg", string.Empty, ref Path);

            //사인패드 메세지 변환 on/off(기본 off)
            gChkSignMsg = (!Util.GetIniValue("SignPad", "SignMsgConvert", "0", ref Path).Equals("1")) ? ("0") : ("1");

            gSignMsg1 = Util.GetIniValue("SignPad", "SignMsg1", "", ref Path);
            gSignMsg2 = Util.GetIniValue("SignPad", "SignMsg2", "", ref Path);
            gSignMsg3 = Util.GetIniValue("SignPad", "SignMsg3", "", ref Path);
            gSignMsg4 = Util.GetIniValue("SignPad", "SignMsg4", "", ref Path);

            // The server IP defaults to a local address and the port to "0". Set_ServerInfo uses
            // these only when gServerYN is "Y".
            gServerIP = Util.GetIniValue("SERVER", "IP", "127.0.0.1", ref Path);
            gServerPort = Util.GetIniValue("SERVER", "PORT", "0", ref Path);

            gServerIP_PosDown = Util.GetIniValue("SERVER", "IP_DOWN", "127.0.0.1", ref Path);
            // Reads the key named POET_DOWN, as it stands. ini_Save does not write the SERVER
            // section.
            gServerPort_PosDown = Util.GetIniValue("SERVER", "POET_DOWN", "0", ref Path);
            // gServerYN is forced to "Y" or "N" before Set_ServerInfo reads it.
            gServerYN = (!Util.GetIniValue("SERVER", "YN", "N", ref Path).Equals("Y")) ? ("N") : ("Y");
            // TestMode becomes true only for an exact "Y", which replaces the initial true of the
            // field.
            TestMode = (Util.GetIniValue("TESTMODE", "YN", "N", ref Path).Equals("Y")) ? true : false;

            SocketAsync = (Util.GetIniValue("TESTMODE", "YNSocketAsync", "N", ref Path).Equals("Y")) ? true : false;
            TMSAutoStart = (Util.GetIniValue("COMMON", "TMSAutoStart", "N", ref Path).Equals("Y")) ? true : false;

            // Must follow the gServerYN, TestMode and SERVER reads above, because every SERVER_*
            // endpoint is derived from them.
            Set_ServerInfo();

            //BLE 거래여부
            gBLEChk = Util.GetIniValue("BLE", "YN", "0", ref Path);

            //커스터마이징 PADTYPE N: 기계식, Y: 전자식
            gBLEDongleTypeYn = (!Util.GetIniValue("BLE", "PADTYPE", "N", ref Path).Equals("Y")) ? ("N") : ("Y");

            // Receipt, port and speed are kept as read; the speed fallback matches the
            // constructor's "9600".
            gBLEReceipt = Util.GetIniValue("BLE", "ReceiptYN", "0", ref Path);
            gBLEPort = Util.GetIniValue("BLE", "Port", "0", ref Path);
            gBLESpeed = Util.GetIniValue("BLE", "Speed", "9600", ref Path);
            // Both are kept as read, without normalization.
            g2ndChkYN = Util.GetIniValue("Reader", "2ndYN", "N", ref Path);
            gAutoStart = Util.GetIniValue("CommerInfo", "AutoStart", "1", ref Path);
            // Forced to "Y" or "N"; this setting is read here and not written back by ini_Save.
            gSaveDataYn = (!Util.GetIniValue("SAVE", "YN", "N", ref Path).Equals("Y")) ? ("N") : ("Y");
        }


        /// <summary>
        /// Appends one encrypted line to NCertConn.dat in the info folder. The line is a timestamp
        /// left-justified in 25 columns followed by CertStr, encrypted with AES256Encryption under
        /// a fixed key literal, written as Base64 and followed by a newline. When the folder is
        /// missing, nothing is written.
        /// </summary>
        public void Cert_Save(string CertStr)
        {
            string sResultString = "";
            
            // DOC_PATH is reset from GetInfoPath on every call, so the log has a folder even when
            // Load_Ini has not run yet.
            DOC_PATH = GetInfoPath();
            if (Directory.Exists(DOC_PATH))
            {
                // The "yyyy-MM-dd HH:mm:ss" timestamp is 19 characters, and {0,-25} pads it with
                // six spaces. CertStr therefore always starts at column 25.
                sResultString = Util.StringFormat("{0,-25}{1}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), CertStr);
                // If encryption fails, AES256Encryption logs the error and returns an empty
                // string, and only the newline is then appended.
                sResultString = AES256Encryption("CERT_LOG_KEY_PLACEHOLDER_0000032", sResultString);
                // FileMode.Append creates the file when it is absent and positions writes at its
                // end.
                System.IO.FileStream FS = System.IO.File.Open(Path.Combine(DOC_PATH, "NCertConn.dat"), System.IO.FileMode.Append);
                // The count passed is the string length. Base64 text is all ASCII, so this equals
                // the byte count when Str2BytAry maps each character to one byte.
                FS.Write(Util.Str2BytAry(sResultString), 0, sResultString.Length);
                FS.Write(Util.Str2BytAry(Environment.NewLine), 0, Environment.NewLine.Length);
                FS.Close();
            }
        }

        /// <summary>
        /// 요청서비스  설명
        /// </summary>
        public string ServiceToStr(string sCode)
        {
            // Maps a two-character service code to a Korean description and appends a test-mode
            // marker when TestMode is true. Matching is case-sensitive, so "CU" and "cu" name
            // different services. Any unlisted code, null included, gives the unregistered-service
            // text.
            string sStr = "";

            switch (sCode)
            {
                #region Case String

                case "CK":
                    sStr = Util.StringFormat("{0}{1}", "무결성 체크", (TestMode) ? ("(테스트모드)") : (""));
                    break;
                case "KD":
                    sStr = Util.StringFormat("{0}{1}", "암호화 키 갱신 확인", (TestMode) ? ("(테스트모드)") : (""));
                    break;
                case "SD":
                    sStr = Util.StringFormat("{0}{1}", "BLE로그인", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "BN":
                    sStr = Util.StringFormat("{0}{1}", "카드BIN 체크", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                // GF and PC share one description, as CI and C1 do further down.
                case "GF":
                case "PC":
                    sStr = Util.StringFormat("{0}{1}", "포인트카드번호 요청", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "D1":
                    sStr = Util.StringFormat("{0}{1}", "신용 승인", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "D2":
                    sStr = Util.StringFormat("{0}{1}", "신용 취소", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "CU":
                    sStr = Util.StringFormat("{0}{1}", "은련 승인", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "CD":
                    sStr = Util.StringFormat("{0}{1}", "은련 취소", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "cu":
                    sStr = Util.StringFormat("{0}{1}", "은련 Deposit 승인", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "cd":
                    sStr = Util.StringFormat("{0}{1}", "은련 Deposit 승인 취소", (TestMode) ? ("(테스트모드)") : (""));
                    break;


                case "CC":
                    sStr = Util.StringFormat("{0}{1}", "현금영수증 승인", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "CR":
                    sStr = Util.StringFormat("{0}{1}", "현금영수증 취소", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "H1":
                    sStr = Util.StringFormat("{0}{1}", "현금IC승인 취소 잔액 조회", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "MQ":
                    sStr = Util.StringFormat("{0}{1}", "포인트 조회", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "MS":
                    sStr = Util.StringFormat("{0}{1}", "포인트 적립", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "MR":
                    sStr = Util.StringFormat("{0}{1}", "포인트 적립취소", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "M3":
                    sStr = Util.StringFormat("{0}{1}", "포인트 사용", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "M4":
                    sStr = Util.StringFormat("{0}{1}", "포인트 취소", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "MC":
                    sStr = Util.StringFormat("{0}{1}", "현대M포인트 사용", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "MD":
                    sStr = Util.StringFormat("{0}{1}", "현대M포인트 취소", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "ME":
                    sStr = Util.StringFormat("{0}{1}", "현대M포인트 조회", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "CI":
                case "C1":
                    sStr = Util.StringFormat("{0}{1}", "수표 조회", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "DF":
                    sStr = Util.StringFormat("{0}{1}", "환율 조회(DCC)", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "df":
                    sStr = Util.StringFormat("{0}{1}", "가승인 환율 조회(DCC)", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "DC":
                    sStr = Util.StringFormat("{0}{1}", "DCC 신용 승인", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "RP":
                    sStr = Util.StringFormat("{0}{1}", "전자영수증 재출력", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "SQ":
                    sStr = Util.StringFormat("{0}{1}", "SK멤버십 조회", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "S3":
                    sStr = Util.StringFormat("{0}{1}", "SK멤버십 사용", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "S4":
                    sStr = Util.StringFormat("{0}{1}", "SK멤버십 취소", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "KQ":
                    sStr = Util.StringFormat("{0}{1}", "KT멤버십 조회", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "K3":
                    sStr = Util.StringFormat("{0}{1}", "KT멤버십 사용", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "K4":
                    sStr = Util.StringFormat("{0}{1}", "KT멤버십 취소", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "GQ":
                    sStr = Util.StringFormat("{0}{1}", "LG멤버십 조회", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "G3":
                    sStr = Util.StringFormat("{0}{1}", "LG멤버십 사용", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "G4":
                    sStr = Util.StringFormat("{0}{1}", "LG멤버십 취소", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "ZP":
                    sStr = Util.StringFormat("{0}{1}", "제로페이 승인", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "ZR":
                    sStr = Util.StringFormat("{0}{1}", "제로페이 취소", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                case "ZQ":
                    sStr = Util.StringFormat("{0}{1}", "제로페이 조회", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                default:
                    sStr = Util.StringFormat("{0}{1}", "미등록 서비스", (TestMode) ? ("(테스트모드)") : (""));
                    break;

                #endregion
            }
            return sStr;
        }

        /// <summary>
        /// SERVER_INFO 세팅
        /// </summary>
        public void Set_ServerInfo()
        {

            // Derives every SERVER_* endpoint from gServerYN, TestMode and the configured server
            // values. The MVI download endpoint is first chosen by TestMode and may be replaced in
            // the configured branch. With gServerYN "Y", each configured value is used when
            // non-blank and a fixed default otherwise. With any other value, fixed endpoints are
            // used, and the main address and port come from decrypting fixed Base64 literals.
            if (TestMode)
            {
                SERVER_IP_MVI_POSDOWN = "203.0.113.97";
                SERVER_PORT_MVI_POSDOWN = 60209;
            }
            else
            {
                SERVER_IP_MVI_POSDOWN = "203.0.113.63";
                SERVER_PORT_MVI_POSDOWN = 60209;
            }


            // Only an exact "Y" enters the configured branch; Load_Ini has already normalized
            // gServerYN to "Y" or "N".
            if (gServerYN.Equals("Y") )
            {
                // Trim makes a value of only spaces count as blank, so it falls back to the fixed
                // addresses. One configured IP serves the main, key and AnyLink servers alike.
                if (!gServerIP.Trim().Equals(string.Empty))
                {
                    SERVER_IP = gServerIP;
                    SERVER_IP_VANKEY = gServerIP;
                    SERVER_IP_ANYLINK = gServerIP;
                }
                else
                {
                    SERVER_IP = "203.0.113.63";
                    SERVER_IP_VANKEY = "203.0.113.63";
                    SERVER_IP_ANYLINK = "203.0.113.84";   
                }

                //포트정보
                if (!gServerPort.Trim().Equals(string.Empty))
                {
                    // The same configured port serves all three servers. The AnyLink port is an
                    // int, so the Util.Val result is cast.
                    SERVER_PORT = Util.Val(gServerPort);
                    SERVER_PORT_VANKEY = Util.Val(gServerPort);
                    SERVER_PORT_ANYLINK = (int)Util.Val(gServerPort);
                }
                else
                {
                    SERVER_PORT = 9011;
                    SERVER_PORT_VANKEY = 60201;
                    SERVER_PORT_ANYLINK = 60201;
                }

                //POSDOWNLOADER IP
                if (!gServerIP_PosDown.Trim().Equals(string.Empty))
                {
                    SERVER_IP_POSDOWN = gServerIP_PosDown;
                }
                else
                {
                    SERVER_IP_POSDOWN = "203.0.113.63";
                }

                //POSDOWNLOADER PORT
                if (!gServerPort_PosDown.Trim().Equals(string.Empty))
                {
                    SERVER_PORT_POSDOWN = Util.Val(gServerPort_PosDown);
                }
                else
                {
                    SERVER_PORT_POSDOWN = 9001;
                }

                //MVI POSDOWNLOADER
                SERVER_IP_MVI_POSDOWN = SERVER_IP_POSDOWN;
                // In the configured branch, the MVI download endpoint follows the POS download
                // endpoint and replaces the TestMode-based choice made at the top.
                SERVER_PORT_MVI_POSDOWN = (int)SERVER_PORT_POSDOWN;
            }
            else
            {
                // Outside the configured branch, the POS download endpoint is the same fixed value
                // in test and production mode.
                SERVER_IP_POSDOWN = "203.0.113.63";
                SERVER_PORT_POSDOWN = 9001;

                if (TestMode) //테스트
                {
                    //2024 KSN 보안강화 : 평문 IP/PORT 삭제
                    SERVER_IP = AES256Decryption("SERVER_INFO_KEY_PLACEHOLDER_0032", "RIyfEOSAwFfIb75mRE1YuA==");
                    // The test server address and port are decrypted at run time from fixed Base64
                    // literals. If decryption fails, the address is an empty string and the port
                    // is whatever Util.Val returns for an empty string.
                    SERVER_PORT = Util.Val(AES256Decryption("SERVER_INFO_KEY_PLACEHOLDER_0032", "+Hm5OR3S0aKaxuG7L7EZww=="));
                    SERVER_IP_VANKEY = "203.0.113.97";
                    SERVER_PORT_VANKEY = 60201;

                    SERVER_IP_ANYLINK = "203.0.113.85";
                    SERVER_PORT_ANYLINK = 60201; 

                    TestMode = true;
                }
                else
                {
                    //2024 KSN 보안강화 : 평문 IP/PORT 삭제
                    SERVER_IP = AES256Decryption("SERVER_INFO_KEY_PLACEHOLDER_0032", "zrxLaaDFuBh2wwJ/3UDeZA==");
                    // The production counterpart of the test branch: different ciphertext literals
                    // for address and port, and fixed key and AnyLink endpoints.
                    SERVER_PORT = Util.Val(AES256Decryption("SERVER_INFO_KEY_PLACEHOLDER_0032", "x44MNP9XH+C/mxp8JUukzw=="));
                    SERVER_IP_VANKEY = "203.0.113.63";
                    SERVER_PORT_VANKEY = 60201;

                    SERVER_IP_ANYLINK = "203.0.113.84";
                    SERVER_PORT_ANYLINK = 60201;
                }
            }
        }

        /// <summary>
        /// CommerInfo.ini 저장하는 함수.
        /// </summary>
        public void CommerInfo_Save(string TerminalNo)
        {
            // Writes the static commerInfo values into CommerInfo.ini under a section named by
            // TerminalNo, so each terminal number keeps its own block. WK is stored as
            // XOREncryption hex keyed by that terminal number, and CommerInfo_Load must be given
            // the same number to decode it. A missing folder or file is created first, and then
            // the method runs again to write.
            string Path = System.IO.Path.Combine(DOC_PATH, "CommerInfo.ini");

            if (Directory.Exists(DOC_PATH) && File.Exists(Path))
            {
                Util.SetIniValue(TerminalNo, "CommNo", commerInfo.CommNo, Path);
                Util.SetIniValue(TerminalNo, "SerialNo", commerInfo.SerialNo, Path);
                Util.SetIniValue(TerminalNo, "TermPass", commerInfo.TermPass, Path);
                Util.SetIniValue(TerminalNo, "AgencyCode", commerInfo.AgencyCode, Path);
                // An empty WK is stored as an empty string, because XOREncryption returns empty
                // for empty input. An empty TerminalNo with a non-empty WK throws
                // DivideByZeroException.
                Util.SetIniValue(TerminalNo, "WK", XOREncryption(TerminalNo,commerInfo.WK), Path);
                Util.SetIniValue(TerminalNo, "MerchantName", commerInfo.MerchantName, Path);
                Util.SetIniValue(TerminalNo, "MerchantAddress", commerInfo.MerchantAddress, Path);
                Util.SetIniValue(TerminalNo, "TelephoneNumber", commerInfo.TelephoneNumber, Path);
            }
            else
            {
                if (!Directory.Exists(DOC_PATH))
                {
                    Directory.CreateDirectory(DOC_PATH);
                }

                if( !File.Exists(Path))
                    File.Create(Path).Dispose();

                // The repeat call finds the folder and file present and performs the writes.
                CommerInfo_Save(TerminalNo);
            }
        }

        /// <summary>
        /// CommerInfo.ini 읽는 함수.
        /// </summary>
        public void CommerInfo_Load(string tmpTerminalNo)
        {
            // Reads the section tmpTerminalNo of CommerInfo.ini into the static commerInfo fields
            // and records the terminal number as commerInfo.TID. When the folder or file is
            // missing, every field keeps its previous value, TID included.
            string Path = System.IO.Path.Combine(DOC_PATH, "CommerInfo.ini");

            if (Directory.Exists(DOC_PATH) && File.Exists(Path))
            {
                commerInfo.TID = tmpTerminalNo;
                commerInfo.CommNo = Util.GetIniValue(tmpTerminalNo, "CommNo", string.Empty, ref Path);
                commerInfo.SerialNo = Util.GetIniValue(tmpTerminalNo, "SerialNo", string.Empty, ref Path);
                commerInfo.TermPass = Util.GetIniValue(tmpTerminalNo, "TermPass", string.Empty, ref Path);
                commerInfo.AgencyCode = Util.GetIniValue(tmpTerminalNo, "AgencyCode", string.Empty, ref Path);
                // WK is decoded from hex with the terminal number as key, which is the inverse of
                // CommerInfo_Save. An empty stored value decodes to an empty string.
                commerInfo.WK = XORDecryption(tmpTerminalNo,Util.GetIniValue(tmpTerminalNo, "WK", string.Empty, ref Path));
                commerInfo.MerchantName = Util.GetIniValue(tmpTerminalNo, "MerchantName", string.Empty, ref Path);
                commerInfo.MerchantAddress = Util.GetIniValue(tmpTerminalNo, "MerchantAddress", string.Empty, ref Path);
                commerInfo.TelephoneNumber = Util.GetIniValue(tmpTerminalNo, "TelephoneNumber", string.Empty, ref Path);
            }
        }

        /// <summary>
        ///CommerInfo.ini 삭제하는 함수.
        /// </summary>
        public void ini_Del(string Section, string path)
        {
            // Passes the section with an empty key and an empty value to Util.SetIniValue. The
            // path is used as given, unlike the other INI methods, which build it from DOC_PATH.
            Util.SetIniValue(Section, string.Empty, string.Empty, path);
        }

        /// <summary>
        /// Asks VanMod for the agent info folder. When that comes back empty, it uses a fixed
        /// subfolder of the user's Documents folder (SpecialFolder.Personal). The folder is not
        /// created here; the save methods create it when missing.
        /// </summary>
        public string GetInfoPath()
        {
            string installPath = "";
            // installPath starts empty, so a call that leaves it unchanged leads to the Documents
            // fallback.
            VanMod.GetAgentInfoPath(ref installPath);
            
            if (installPath.Length == 0)
            {
                installPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "KISAGTInfo");
            }

            return installPath;
        }


        /// <summary>
        /// Same pattern as GetInfoPath, applied to the log folder with its own fallback subfolder.
        /// VanMod assigns the out parameter.
        /// </summary>
        public string GetLogPath()
        {
            string installPath = "";
            VanMod.GetAgentLogPath(out installPath);

            if (installPath.Length == 0)
            {
                 installPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "KISLOG");
            }

            return installPath;
        }

        /// <summary>
        /// Logs the received code, then maps a two-character reader error code to Korean message
        /// text. Unknown codes, null included, return the unconfirmed-error text. The table is
        /// case-sensitive and separate from ServiceToStr, so "CD" or "D1" here mean reader errors,
        /// not services.
        /// </summary>
        public static string CardIC_RetData(string rCode)
        {
            string rtnStr = "";

            // The log line is written before the lookup, with the code appended directly after the
            // label and no separator.
            VanMod.call_agent_log_print_rtn("ComMod CardIC_RetData" + rCode, "STAT");


            switch (rCode)
            {
                case "8C": rtnStr = "IC 카드 APDU 응답 오류"; break;
                case "8D": rtnStr = "거래 조건이 맞지 않음"; break;
                case "95": rtnStr = "명령/파라미터 오류"; break;
                case "CC": rtnStr = "망 취소 (호스트 승인 후 카드 거절)"; break;
                case "CD": rtnStr = "단말기나 POS가 취소 시"; break;
                case "CE": rtnStr = "카드 거래 거절"; break;
                case "CF": rtnStr = "IC EMV 거래 FALLBACK"; break;
                case "D0": rtnStr = "서명 값이 존재 하지 않음"; break;
                case "D1": rtnStr = "암호화 KEY가 존재하지 않음"; break;
                case "D2": rtnStr = "단말기 ID가 일치하지 않음"; break;
                case "E1": rtnStr = "MSR 동작 오류"; break;
                case "E2": rtnStr = "IFM  동작 오류"; break;
                case "E4": rtnStr = "PMF 검증 오류"; break;
                case "E6": rtnStr = "Safecard Key 일련번호 불일치(최초) PMF Index불일치(갱신)"; break;
                case "E8": rtnStr = "IC 거래 우선 요망"; break;
                case "E9": rtnStr = "FALLBACK 거래 아님"; break;
                case "EC": rtnStr = "Safecard Key 일련번호가 없음(공장초기화 안됨)"; break;
                case "F2": rtnStr = "카드가 존재하지 않음"; break;
                case "F5": rtnStr = "지원되지 않는 카드"; break;
                case "F8": rtnStr = "요청 Message의 Data 오류"; break;
                case "FA": rtnStr = "Reader 인증 오류"; break;
                case "FB": rtnStr = "Reader 인증이 되지 않음"; break;
                case "FC": rtnStr = "다운로드 프로그램 무결성 훼손"; break;
                case "FD": rtnStr = "암호화 키 무결성 훼손"; break;
                case "FF": rtnStr = "실패 Or Fallback 미처리"; break;
                case "LR": rtnStr = "리더기 LRC체크오류"; break;  //리더기 통신 오류에 대한 mapping 
                default: rtnStr = "미확인 오류"; break;
            }
            return rtnStr;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="TradeType"></param>
        /// <returns></returns>
        public static bool TradeType_Approval(string TradeType)
        {
            // Returns true only for the listed two-letter trade types and false for everything
            // else, null included. The check is case-sensitive, so a new type needs its own case
            // label here.
            bool result;
            switch (TradeType)
            {
                case "KV": case "FD":/*하나멤버스*/ case "DU": /*재팬원화*/
                case "NV": case "NF":/*포인트조회, 포인트적립*/
                case "CI": /*수표 조회*/
                case "CS": /*현금영수증 승인*/
                case "SG": /*SK멤버십 조회*/
                case "SP": /*SK멤버십 사용*/
                case "SM":/*멤버쉽*/
                case "KC":/*멤버쉽*/
                case "KJ":/*멤버쉽*/
                case "NI":/*멤버쉽*/
                case "KO":/*BLE승인*/
                case "KS":/*BLE승인*/
                    result = true;
                    break;


                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="result"></param>
        public static void IntegrityResult(bool result)
        {
            // Appends an integrity line to the certification log through Cert_Save. On success it
            // logs the reader ID and agent name, each padded on the left with '#' to 16 characters
            // and then with spaces to 20, followed by "0". On failure it first zeroes the reader's
            // terminal number, key and certificate arrays and clears gReaderID, then logs the same
            // layout with "X". AGT_NAME must already be set by SetAgentName, because PadLeft on
            // its initial null throws.
            if (result)
            {
                // With gReaderID "AB1234", the first field is ten '#', then "AB1234", then four
                // spaces. The normal agent name is exactly 16 characters and gets no '#'. The MVI
                // name has 18 characters and fills 18 of its 20 columns; longer values are never
                // cut.
                Instance.Cert_Save(Util.StringFormat("{0,-20}{1,-20}{2,1}", Instance.gReaderID.PadLeft(16, '#'), Instance.AGT_NAME.PadLeft(16, '#'), "0".Trim()));
            }
            else
            {
                // Zeroes the arrays in place and keeps their lengths of 10, 16 and 16 bytes, so
                // cls_ReaderInfo and any marshalling still find them allocated.
                Util.ByteMemSet(Instance.Reader_Info.rTerminalNo, 0, 0x00, Instance.Reader_Info.rTerminalNo.Length);
                Util.ByteMemSet(Instance.Reader_Info.rDIKno, 0, 0x00, Instance.Reader_Info.rDIKno.Length);
                Util.ByteMemSet(Instance.Reader_Info.rCertNo, 0, 0x00, Instance.Reader_Info.rCertNo.Length);

                // With gReaderID cleared, the logged ID becomes sixteen '#' characters.
                Instance.gReaderID = "";

                Instance.Cert_Save(Util.StringFormat("{0,-20}{1,-20}{2,1}", Instance.gReaderID.PadLeft(16, '#'), Instance.AGT_NAME.PadLeft(16, '#'), "X".Trim()));
            }
        }
        #endregion

        /// <summary>
        /// Resets all eight message buffers by running every cls_ method with '?', then a space,
        /// then NUL. Each pass rewrites every byte the previous pass wrote, so the buffers end
        /// filled with 0x00. It then empties gCashID and gReaderComm; Reader_Info and UnitData are
        /// left alone.
        /// </summary>
        internal void Clear_Buff()
        {
            cls_CommRes("?");
            cls_CommReq("?");

            cls_TradeRes("?");
            cls_TradeReq("?");

            cls_UnitReq("?");
            cls_UnitRes("?");

            // cls_CatReq has only a byte overload, so the string is converted here. The other
            // calls use string overloads that perform the same conversion.
            cls_CatReq(Util.Str2Byt("?"));
            cls_CatRes("?");

            cls_CommRes(" ");
            cls_CommReq(" ");

            cls_TradeRes(" ");
            cls_TradeReq(" ");

            cls_UnitReq(" ");
            cls_UnitRes(" ");

            cls_CatReq(Util.Str2Byt(" "));
            cls_CatRes(" ");

            // A one-character string holding U+0000, so the last pass fills with the same value as
            // the NUL constant.
            string strNull = new string('\0', 1);
               
            cls_CommRes(strNull);
            cls_CommReq(strNull);

            cls_TradeRes(strNull);
            cls_TradeReq(strNull);

            cls_UnitReq(strNull);
            cls_UnitRes(strNull);

            cls_CatReq(Util.Str2Byt(strNull));  //리더기 데이터 값 (20140715085651)  찌꺼기 처리
            cls_CatRes(strNull);                //리더기 데이터 값 (20140715085651)  찌꺼기 처리


            strNull = "";
            gCashID ="";            //20231127 초기화 추가
            gReaderComm = "";       //20231127 초기화 추가
        }


        //20231218 오류발생 원인 : 단일 바이트 문자열("?", " ", "\0")로 Clear_Buff 호출시에 Util.Val("?") 등으로 0 이 되어서 값 대입시 오류 발생
        //       Util.Val 를 단일 문자열에 대해 0으로 리턴해주는 부분 수정후 String 인경우 기존 cls_XXXX(string) 호출로 수정함
        public void cls_TradeReq(string clrChar)        
        { 
               // Converts the one-character string with Util.Str2Byt and forwards it to the byte
               // overload. Clear_Buff passes "?", " " and a NUL string.
               cls_TradeReq( Util.Str2Byt(clrChar) );
        }

        /// <summary>
        /// Fills every field of TradeReq (header, size, check byte and all data and DCC fields)
        /// with clrChar. The writes land in the stored struct because TradeReq is a field. Each
        /// array is filled in place from offset 0 over its own length, so every array must have
        /// been allocated by the constructor. A field added to req_trade must also be added here,
        /// or it keeps its old contents across resets.
        /// </summary>
        public void cls_TradeReq(byte clrChar)
        {
            TradeReq.Header_ID = clrChar;                                                       

            Util.ByteMemSet(TradeReq.Command_ID, 0, clrChar, TradeReq.Command_ID.Length);       

            Util.ByteMemSet(TradeReq.Data_Size, 0, clrChar, TradeReq.Data_Size.Length);         

            TradeReq.Lrc = clrChar;                                                             


            Util.ByteMemSet(TradeReq.Data01_Monthly_02, 0, clrChar, TradeReq.Data01_Monthly_02.Length);                  
            Util.ByteMemSet(TradeReq.Data02_Amount_08, 0, clrChar, TradeReq.Data02_Amount_08.Length);                  
            Util.ByteMemSet(TradeReq.Data03_Vat_08, 0, clrChar, TradeReq.Data03_Vat_08.Length);                        
            Util.ByteMemSet(TradeReq.Data04_Tip_08, 0, clrChar, TradeReq.Data04_Tip_08.Length);                        
            Util.ByteMemSet(TradeReq.Data05_OrgDate_06, 0, clrChar, TradeReq.Data05_OrgDate_06.Length);                
            Util.ByteMemSet(TradeReq.Data06_AapprovalNo_13, 0, clrChar, TradeReq.Data06_AapprovalNo_13.Length);        
            TradeReq.Data07_TradeCode_01 = clrChar;                                                                     
            TradeReq.Data08_PrintYN_01 = clrChar;                                                                       
            Util.ByteMemSet(TradeReq.Data09_CashID_20, 0, clrChar, TradeReq.Data09_CashID_20.Length);                   
            TradeReq.Data10_SignYN_01 = clrChar;                                                                        
            Util.ByteMemSet(TradeReq.Data11_SignFileName_120, 0, clrChar, TradeReq.Data11_SignFileName_120.Length);     
            Util.ByteMemSet(TradeReq.Data12_CatID_08, 0, clrChar, TradeReq.Data12_CatID_08.Length);                     
            Util.ByteMemSet(TradeReq.Data13_TradeNum, 0, clrChar, TradeReq.Data13_TradeNum.Length);                     
            Util.ByteMemSet(TradeReq.Data14_TradeReqDate, 0, clrChar, TradeReq.Data14_TradeReqDate.Length);             
            Util.ByteMemSet(TradeReq.Data15_TradeReqTime, 0, clrChar, TradeReq.Data15_TradeReqTime.Length);             
            Util.ByteMemSet(TradeReq.Data16_OilInfo, 0, clrChar, TradeReq.Data16_OilInfo.Length);                       
            TradeReq.Data17_ReaderType = clrChar;                                                                       
            TradeReq.Data18_VanKeyYN = clrChar;                                                                         
            Util.ByteMemSet(TradeReq.Data19_VanKey, 0, clrChar, TradeReq.Data19_VanKey.Length);                         
            TradeReq.Data20_OilYN = clrChar;                                                                            
            Util.ByteMemSet(TradeReq.Data21_TicketNumber, 0, clrChar, TradeReq.Data21_TicketNumber.Length);             
            Util.ByteMemSet(TradeReq.Data22_BarcodeNumber, 0, clrChar, TradeReq.Data22_BarcodeNumber.Length);           
            Util.ByteMemSet(TradeReq.Data23_IssuerName, 0, clrChar, TradeReq.Data23_IssuerName.Length);                 
            Util.ByteMemSet(TradeReq.Data24_SKTGoodsCode, 0, clrChar, TradeReq.Data24_SKTGoodsCode.Length);             
            Util.ByteMemSet(TradeReq.Data25_DiscountType, 0, clrChar, TradeReq.Data25_DiscountType.Length);             
            Util.ByteMemSet(TradeReq.Data26_PinBlock_16, 0, clrChar, TradeReq.Data26_PinBlock_16.Length);               
            Util.ByteMemSet(TradeReq.Data27_PointType_02, 0, clrChar, TradeReq.Data27_PointType_02.Length);             
            Util.ByteMemSet(TradeReq.Data28_VoucherData_55, 0, clrChar, TradeReq.Data28_VoucherData_55.Length);          
            Util.ByteMemSet(TradeReq.Data29_PointAmt_08, 0, clrChar, TradeReq.Data29_PointAmt_08.Length);               
            TradeReq.Data30_TokenYN_01 = clrChar;                                                                       
            Util.ByteMemSet(TradeReq.Data31_Token_32, 0, clrChar, TradeReq.Data31_Token_32.Length);                     
            TradeReq.Data32_PointSaveType_01 = clrChar;                                                                 


            // The DCC fields are reset together with the rest, so after Clear_Buff a trade without
            // DCC data sends them as fill bytes.
            Util.ByteMemSet(TradeReq.DataDCC_CurrencyCode, 0, clrChar, TradeReq.DataDCC_CurrencyCode.Length);           
            Util.ByteMemSet(TradeReq.DataDCC_DCCAuthType, 0, clrChar, TradeReq.DataDCC_DCCAuthType.Length);             
            Util.ByteMemSet(TradeReq.DataDCC_LocalCode, 0, clrChar, TradeReq.DataDCC_LocalCode.Length);                 
            Util.ByteMemSet(TradeReq.DataDCC_LocalCodeNumber, 0, clrChar, TradeReq.DataDCC_LocalCodeNumber.Length);     
            Util.ByteMemSet(TradeReq.DataDCC_LocalAmount, 0, clrChar, TradeReq.DataDCC_LocalAmount.Length);             
            TradeReq.DataDCC_LocalAmountMinor = clrChar;                                                               
            Util.ByteMemSet(TradeReq.DataDCC_ExchangeRate, 0, clrChar, TradeReq.DataDCC_ExchangeRate.Length);           
            TradeReq.DataDCC_ExchangeRateMinor = clrChar;                                                               
            Util.ByteMemSet(TradeReq.DataDCC_InvertedRate, 0, clrChar, TradeReq.DataDCC_InvertedRate.Length);           
            TradeReq.DataDCC_InvertedRateMinor = clrChar;                                                               
            TradeReq.DataDCC_InvertedRateDisplayUnit = clrChar;                                                         
            Util.ByteMemSet(TradeReq.DataDCC_MarkupPercentage, 0, clrChar, TradeReq.DataDCC_MarkupPercentage.Length);   
            TradeReq.DataDCC_MarkupPercentageDisplayUnit = clrChar;                                                     
            TradeReq.DataDCC_ServiceProvider = clrChar;                                                                 
            // DataDCC_DepositDate is filled over the 8 bytes the constructor gave it, since its
            // field declares no length of its own.
            Util.ByteMemSet(TradeReq.DataDCC_DepositDate, 0, clrChar, TradeReq.DataDCC_DepositDate.Length);             
            TradeReq.DataDCC_MarkupPercentagePrintYN = clrChar;                                                         
        }

        public void cls_TradeRes(string clrChar)
        { 
               cls_TradeRes( Util.Str2Byt(clrChar) );
        }

        /// <summary>
        /// Mirror of cls_TradeReq for TradeRes: every header, data and DCC field, including Data30
        /// and the DCC authorization type, receives clrChar in place.
        /// </summary>
        public void cls_TradeRes(byte clrChar)
        {
            TradeRes.Header_ID = clrChar;
            Util.ByteMemSet(TradeRes.Command_ID, 0, clrChar, TradeRes.Command_ID.Length);
            Util.ByteMemSet(TradeRes.Data_Size, 0, clrChar, TradeRes.Data_Size.Length);
            TradeRes.Lrc = clrChar;

            Util.ByteMemSet(TradeRes.Data01_TerminalNo_08, 0, clrChar, TradeRes.Data01_TerminalNo_08.Length);
            Util.ByteMemSet(TradeRes.Data02_RespCode_04, 0, clrChar, TradeRes.Data02_RespCode_04.Length);
            TradeRes.Data03_WCC_01 = clrChar;
            Util.ByteMemSet(TradeRes.Data04_CardBin_06, 0, clrChar, TradeRes.Data04_CardBin_06.Length);
            Util.ByteMemSet(TradeRes.Data05_Monthly_02, 0, clrChar, TradeRes.Data05_Monthly_02.Length);
            Util.ByteMemSet(TradeRes.Data06_Amount_08, 0, clrChar, TradeRes.Data06_Amount_08.Length);
            Util.ByteMemSet(TradeRes.Data07_Vat_08, 0, clrChar, TradeRes.Data07_Vat_08.Length);
            Util.ByteMemSet(TradeRes.Data08_Tip_08, 0, clrChar, TradeRes.Data08_Tip_08.Length);
            Util.ByteMemSet(TradeRes.Data09_balance_08, 0, clrChar, TradeRes.Data09_balance_08.Length);
            Util.ByteMemSet(TradeRes.Data10_AapprovalNo_13, 0, clrChar, TradeRes.Data10_AapprovalNo_13.Length);
            Util.ByteMemSet(TradeRes.Data11_TradeDate_08, 0, clrChar, TradeRes.Data11_TradeDate_08.Length);
            Util.ByteMemSet(TradeRes.Data12_OrgDate_06, 0, clrChar, TradeRes.Data12_OrgDate_06.Length);
            Util.ByteMemSet(TradeRes.Data13_OrgAppNo_13, 0, clrChar, TradeRes.Data13_OrgAppNo_13.Length);
            Util.ByteMemSet(TradeRes.Data14_PurchaseCD_02, 0, clrChar, TradeRes.Data14_PurchaseCD_02.Length);
            Util.ByteMemSet(TradeRes.Data15_PurchaseNm_20, 0, clrChar, TradeRes.Data15_PurchaseNm_20.Length);
            Util.ByteMemSet(TradeRes.Data16_IssueCD_02, 0, clrChar, TradeRes.Data16_IssueCD_02.Length);
            Util.ByteMemSet(TradeRes.Data17_IssueNm_20, 0, clrChar, TradeRes.Data17_IssueNm_20.Length);
            Util.ByteMemSet(TradeRes.Data18_CommerNo_20, 0, clrChar, TradeRes.Data18_CommerNo_20.Length);
            Util.ByteMemSet(TradeRes.Data19_TradeSeqNo_06, 0, clrChar, TradeRes.Data19_TradeSeqNo_06.Length);
            Util.ByteMemSet(TradeRes.Data20_RespMsg1_40, 0, clrChar, TradeRes.Data20_RespMsg1_40.Length);
            Util.ByteMemSet(TradeRes.Data21_RespMsg2_80, 0, clrChar, TradeRes.Data21_RespMsg2_80.Length);
            Util.ByteMemSet(TradeRes.Data22_TradeNum_06, 0, clrChar, TradeRes.Data22_TradeNum_06.Length);
            Util.ByteMemSet(TradeRes.Data23_TradeReqDate_08, 0, clrChar, TradeRes.Data23_TradeReqDate_08.Length);
            Util.ByteMemSet(TradeRes.Data24_TradeReqTime_06, 0, clrChar, TradeRes.Data24_TradeReqTime_06.Length);
            Util.ByteMemSet(TradeRes.Data25_VanKey_16, 0, clrChar, TradeRes.Data25_VanKey_16.Length);
            Util.ByteMemSet(TradeRes.Data26_BarcodeNumber_30, 0, clrChar, TradeRes.Data26_BarcodeNumber_30.Length);
            TradeRes.Data27_ReceiptYN_01 = clrChar;
            Util.ByteMemSet(TradeRes.Data28_Token_32, 0, clrChar, TradeRes.Data28_Token_32.Length);
            Util.ByteMemSet(TradeRes.Data29_GreenCardPoint_40, 0, clrChar, TradeRes.Data29_GreenCardPoint_40.Length);
            Util.ByteMemSet(TradeRes.Data30_CardCompanyTradeNum_12, 0, clrChar, TradeRes.Data30_CardCompanyTradeNum_12.Length);

            TradeRes.DataDCC_BrandGubun = clrChar;
            Util.ByteMemSet(TradeRes.DataDCC_LocalCode, 0, clrChar, TradeRes.DataDCC_LocalCode.Length);
            Util.ByteMemSet(TradeRes.DataDCC_LocalCodeNumber, 0, clrChar, TradeRes.DataDCC_LocalCodeNumber.Length);
            Util.ByteMemSet(TradeRes.DataDCC_LocalAmount, 0, clrChar, TradeRes.DataDCC_LocalAmount.Length);
            TradeRes.DataDCC_LocalAmountMinor = clrChar;
            Util.ByteMemSet(TradeRes.DataDCC_ExchangeRate, 0, clrChar, TradeRes.DataDCC_ExchangeRate.Length);
            TradeRes.DataDCC_ExchangeRateMinor = clrChar;
            Util.ByteMemSet(TradeRes.DataDCC_InvertedRate, 0, clrChar, TradeRes.DataDCC_InvertedRate.Length);
            TradeRes.DataDCC_InvertedRateMinor = clrChar;
            TradeRes.DataDCC_InvertedRateDisplayUnit = clrChar;
            Util.ByteMemSet(TradeRes.DataDCC_MarkupPercentage, 0, clrChar, TradeRes.DataDCC_MarkupPercentage.Length);
            TradeRes.DataDCC_MarkupPercentageDisplayUnit = clrChar;
            TradeRes.DataDCC_ServiceProvider = clrChar;
            Util.ByteMemSet(TradeRes.DataDCC_DCCAuthType, 0, clrChar, TradeRes.DataDCC_DCCAuthType.Length);
        }

        public void cls_ReaderInfo(string clrChar)
        {
               cls_ReaderInfo( Util.Str2Byt(clrChar) );
        }

        /// <summary>
        /// Fills the three reader identity arrays with clrChar. IntegrityResult does the same with
        /// 0x00 on failure and also clears gReaderID, which this method leaves unchanged.
        /// </summary>
        public void cls_ReaderInfo(byte clrChar)
        {

            Util.ByteMemSet(Reader_Info.rCertNo, 0, clrChar, Reader_Info.rCertNo.Length);
            Util.ByteMemSet(Reader_Info.rDIKno, 0, clrChar, Reader_Info.rDIKno.Length);
            Util.ByteMemSet(Reader_Info.rTerminalNo, 0, clrChar, Reader_Info.rTerminalNo.Length);
        }

        public void cls_CommReq(string clrChar)
        {
               cls_CommReq( Util.Str2Byt(clrChar) );
        }

        /// <summary>
        /// Resets CommReq: the 2048-byte data block, command, size, header and check byte all take
        /// clrChar, so no bytes from an earlier message remain past the end of a shorter one.
        /// </summary>
        public void cls_CommReq(byte clrChar)
        {
            Util.ByteMemSet(CommReq.Command_ID, 0, clrChar, CommReq.Command_ID.Length);
            CommReq.Header_ID = clrChar;
            Util.ByteMemSet(CommReq.data, 0, clrChar, CommReq.data.Length);
            CommReq.Lrc = clrChar;
            Util.ByteMemSet(CommReq.Data_Size, 0, clrChar, CommReq.Data_Size.Length);
        }

        public void cls_CommRes(string clrChar)
        {
               cls_CommRes( Util.Str2Byt(clrChar) );
        }

        /// <summary>
        /// Same reset for CommRes, whose data block holds only 3 bytes.
        /// </summary>
        public void cls_CommRes(byte clrChar)
        {
            Util.ByteMemSet(CommRes.Command_ID, 0, clrChar, CommRes.Command_ID.Length);
            CommRes.Header_ID = clrChar;
            Util.ByteMemSet(CommRes.data, 0, clrChar, CommRes.data.Length);
            CommRes.Lrc = clrChar;
            Util.ByteMemSet(CommRes.Data_Size, 0, clrChar, CommRes.Data_Size.Length);
        }


        public void cls_UnitReq(string clrChar)
        { 
               cls_UnitReq( Util.Str2Byt(clrChar) );
        }

        /// <summary>
        /// Fills every field of the shared req_Unit object in place. UnitReq is a class reference,
        /// so every holder of that object sees the reset.
        /// </summary>
        public void cls_UnitReq(byte clrChar)
        {
            UnitReq.Header_ID = clrChar;
            Util.ByteMemSet(UnitReq.Command_ID, 0, clrChar, UnitReq.Command_ID.Length);
            Util.ByteMemSet(UnitReq.Spec_Size, 0, clrChar, UnitReq.Spec_Size.Length);
            Util.ByteMemSet(UnitReq.Tran_ID, 0, clrChar, UnitReq.Tran_ID.Length);
            Util.ByteMemSet(UnitReq.AddressNO1, 0, clrChar, UnitReq.AddressNO1.Length);
            Util.ByteMemSet(UnitReq.AddressNO2, 0, clrChar, UnitReq.AddressNO2.Length);
            UnitReq.UIMode = clrChar;
            Util.ByteMemSet(UnitReq.TimeOut, 0, clrChar, UnitReq.TimeOut.Length);
            UnitReq.SignYN = clrChar;
            Util.ByteMemSet(UnitReq.SignFileName, 0, clrChar, UnitReq.SignFileName.Length);
            Util.ByteMemSet(UnitReq.GroupCode, 0, clrChar, UnitReq.GroupCode.Length);
            Util.ByteMemSet(UnitReq.TitleMsg, 0, clrChar, UnitReq.TitleMsg.Length);
            Util.ByteMemSet(UnitReq.SubTitleMsg, 0, clrChar, UnitReq.SubTitleMsg.Length);
            UnitReq.TwoTrackYN = clrChar;
            Util.ByteMemSet(UnitReq.Data_Size, 0, clrChar, UnitReq.Data_Size.Length);
            Util.ByteMemSet(UnitReq.data, 0, clrChar, UnitReq.data.Length);
            UnitReq.Lrc = clrChar;
        }

        public void cls_UnitRes(string clrChar)
        { 
               cls_UnitRes( Util.Str2Byt(clrChar) );
        }

        /// <summary>
        /// Fills every res_Unit field in place, with the header, command, size, both transaction
        /// IDs and the result code first.
        /// </summary>
        public void cls_UnitRes(byte clrChar)
        {
            UnitRes.Header_ID = clrChar;
            Util.ByteMemSet(UnitRes.Command_ID, 0, clrChar, UnitRes.Command_ID.Length);
            Util.ByteMemSet(UnitRes.Data_Size, 0, clrChar, UnitRes.Data_Size.Length);
            Util.ByteMemSet(UnitRes.Tran_ID, 0, clrChar, UnitRes.Tran_ID.Length);
            Util.ByteMemSet(UnitRes.SubTran_ID, 0, clrChar, UnitRes.SubTran_ID.Length);
            Util.ByteMemSet(UnitRes.resCode, 0, clrChar, UnitRes.resCode.Length);

            // data and bytData are checked for null and skipped when null; the other arrays here
            // are assumed to be allocated.
            if(UnitRes.data != null)
            {
                Util.ByteMemSet(UnitRes.data, 0, clrChar, UnitRes.data.Length);
            }
            if (UnitRes.bytData != null)
            {
                Util.ByteMemSet(UnitRes.bytData, 0, clrChar, UnitRes.bytData.Length);
            }
            
            UnitRes.Lrc = clrChar;
        }

        /// <summary>
        /// Byte-only reset of CatReq, covering the same field set as cls_UnitReq. Callers holding a
        /// string convert it first, as Clear_Buff does.
        /// </summary>
        public void cls_CatReq(byte clrChar)
        {

            CatReq.Header_ID = clrChar;
            Util.ByteMemSet(CatReq.Command_ID, 0, clrChar, CatReq.Command_ID.Length);
            Util.ByteMemSet(CatReq.Spec_Size, 0, clrChar, CatReq.Spec_Size.Length);
            Util.ByteMemSet(CatReq.Tran_ID, 0, clrChar, CatReq.Tran_ID.Length);
            Util.ByteMemSet(CatReq.AddressNO1, 0, clrChar, CatReq.AddressNO1.Length);
            Util.ByteMemSet(CatReq.AddressNO2, 0, clrChar, CatReq.AddressNO2.Length);
            CatReq.UIMode = clrChar;
            Util.ByteMemSet(CatReq.TimeOut, 0, clrChar, CatReq.TimeOut.Length);
            CatReq.SignYN = clrChar;
            Util.ByteMemSet(CatReq.SignFileName, 0, clrChar, CatReq.SignFileName.Length);
            Util.ByteMemSet(CatReq.GroupCode, 0, clrChar, CatReq.GroupCode.Length);
            Util.ByteMemSet(CatReq.TitleMsg, 0, clrChar, CatReq.TitleMsg.Length);
            Util.ByteMemSet(CatReq.SubTitleMsg, 0, clrChar, CatReq.SubTitleMsg.Length);
            CatReq.TwoTrackYN = clrChar;
            Util.ByteMemSet(CatReq.Data_Size, 0, clrChar, CatReq.Data_Size.Length);
            Util.ByteMemSet(CatReq.data, 0, clrChar, CatReq.data.Length);
            CatReq.Lrc = clrChar;
        }

        public void cls_CatRes(string clrChar)
        {
               cls_CatRes( Util.Str2Byt(clrChar) );
        }

        /// <summary>
        /// Fills every res_Cat field with clrChar, including the 4-byte result code and the
        /// 2048-byte data block.
        /// </summary>
        public void cls_CatRes(byte clrChar)
        {
            CatRes.Header_ID = clrChar;
            Util.ByteMemSet(CatRes.Command_ID, 0, clrChar, CatRes.Command_ID.Length);
            Util.ByteMemSet(CatRes.Data_Size, 0, clrChar, CatRes.Data_Size.Length);
            Util.ByteMemSet(CatRes.Tran_ID, 0, clrChar, CatRes.Tran_ID.Length);
            Util.ByteMemSet(CatRes.SubTran_ID, 0, clrChar, CatRes.SubTran_ID.Length);
            Util.ByteMemSet(CatRes.resCode, 0, clrChar, CatRes.resCode.Length);
            Util.ByteMemSet(CatRes.data, 0, clrChar, CatRes.data.Length);
            CatRes.Lrc = clrChar;
        }

    }

}
