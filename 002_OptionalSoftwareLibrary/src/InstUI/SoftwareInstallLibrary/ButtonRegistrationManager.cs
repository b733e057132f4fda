/*
 * Registers a device's button information by running an external registration executable found at
 * a fixed relative path beside the running assembly. ButtonRegistration turns a DeviceInfo into
 * seven positional command-line arguments and passes the string to Register. It uses
 * ConvertHexToDec for the vendor and product ids, GetIPAddress to pick or resolve an IPv4 address,
 * and QuoteArgument for free-text fields. Register starts the tool, waits up to
 * RegistrationTimeoutMilliseconds and wraps the exit code in a ButtonRegistrationResult. An
 * exception while building the arguments or running the tool is logged and turned into a false
 * result with FunctionError.
 */
using InstUI.ExportLog;
using SearchDeviceLib;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;

namespace InstUI.SoftwareInstallLibrary
{
    public class ButtonRegistrationManager
    {
        /// <summary>
        /// ボタン情報登録ツールを呼び出す際に指定するexeファイル名
        /// </summary>
        private const string BrWorkflowServiceRegistMgrPath = @"SupportModules\BrWorkflowServiceRegistMgr\BrWorkflowServiceRegistMgr.exe";

        /// <summary>
        /// 登録実行ファイルのパスを格納
        /// </summary>
        /// <remarks></remarks>
        private string registerExePath;

        /// <summary>
        /// 登録ツールを利用可能かどうか
        /// </summary>
        public bool IsAvaiable
        {
            // The file is checked on every read, so the tool can appear or disappear after
            // construction; Register skips the launch whenever this is false.
            get { return File.Exists(this.registerExePath); }
        }

        /// <summary> ボタン情報登録ツールの待ち時間</summary>
        public int RegistrationTimeoutMilliseconds { get; } = 60000;
        
        /// <summary> コンストラクタ</summary>
        public ButtonRegistrationManager()
        {
            // The path is resolved against the directory of this assembly, not the working
            // directory, so the tool must be deployed at that relative location.
            this.registerExePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BrWorkflowServiceRegistMgrPath);
            ExportLogManager.WriteLog("registerExePath : " + registerExePath);
        }

        /// <summary> コンストラクタ</summary>
        /// <param name="registrationTimeoutMilliseconds">ボタン情報登録ツールの待ち時間</param>
        public ButtonRegistrationManager(int registrationTimeoutMilliseconds) : this()
        {
            // Runs after the parameterless constructor, so the path is already set when the wait
            // time is replaced; the default is 60000 ms.
            this.RegistrationTimeoutMilliseconds = registrationTimeoutMilliseconds;
        }

        /// <summary>
        /// ボタン情報をレジストリに登録
        /// </summary>
        /// <param name="dev">登録対象となる機器情報</param>
        /// <returns></returns>
        public ButtonRegistrationResult ButtonRegistration(DeviceInfo dev)
        {
            ButtonRegistrationResult result = new ButtonRegistrationResult(false, ButtonRegistrationErrorCode.FunctionError);

            try
            {
                // The first four characters of each id are dropped before hex parsing; an id such
                // as XXXX01A0 leaves 01A0, which gives 416. A null id passes null on and becomes
                // -1. An id shorter than four characters makes Remove throw here, outside
                // ConvertHexToDec, so the outer catch returns FunctionError.
                int vid = ConvertHexToDec(dev.venderId?.Remove(0, 4));
                int pid = ConvertHexToDec(dev.productId?.Remove(0, 4));
                // The flag is TRUE when either an IP address or a node name is present, even if
                // the node name later fails to resolve.
                string commflg = (string.IsNullOrEmpty(dev.ipAddress) && string.IsNullOrEmpty(dev.nodeName)) ? "FALSE" : "TRUE";
                string ipaddress = GetIPAddress(dev.ipAddress, dev.nodeName);

                // Each missing value is written as an empty quoted pair, so the tool always sees
                // seven positional arguments. For example: model Model A, no serial, vid 416, pid
                // 4 and no address give "Model A" "" 416 4 "" FALSE REGISTER.
                string strArg = string.Format(CultureInfo.InvariantCulture,
                    @"{0} {1} {2} {3} {4} {5} {6}",
                    QuoteArgument(dev.modelName),
                    string.IsNullOrEmpty(dev.serialNumber) ? @"""""" : QuoteArgument(dev.serialNumber),
                    vid == -1 ? @"""""" : vid.ToString(),
                    pid == -1 ? @"""""" : pid.ToString(),
                    string.IsNullOrEmpty(ipaddress) ? @"""""" : QuoteArgument(ipaddress),
                    commflg,
                    "REGISTER");
                ExportLogManager.WriteLog("ButtonRegistartion Arg : " + strArg);
                result = Register(strArg);
            }
            catch (Exception err)
            {
                ExportLogManager.WriteLog("[ERR]ButtonRegistration : " + err.ToString());
                result = new ButtonRegistrationResult(false, ButtonRegistrationErrorCode.FunctionError);
            }

            return result;
        }

        /// <summary>
        /// ボタン情報登録ツールの実行
        /// </summary>
        /// <param name="arguments">合程引数</param>
        /// <returns></returns>
        private ButtonRegistrationResult Register(string arguments)
        {
            ButtonRegistrationResult result = new ButtonRegistrationResult(false, ButtonRegistrationErrorCode.FunctionError);

            if (this.IsAvaiable)
            {
                try
                {
                    // Process.Startメソッドでプロセスを起動する
                    using (System.Diagnostics.Process proc = System.Diagnostics.Process.Start(this.registerExePath, arguments))
                    {
                        // 終了まで待つ
                        proc.WaitForExit(this.RegistrationTimeoutMilliseconds);
                        // ExitCode throws while the process is still running after the wait, so a
                        // timeout lands in the catch below and the result stays FunctionError.
                        // Therefore HasExited is true whenever this line completes, and any exit
                        // code is cast, whether the enum defines it or not.
                        result = new ButtonRegistrationResult(proc.HasExited, (ButtonRegistrationErrorCode)proc.ExitCode);
                        ExportLogManager.WriteLog("ButtonRegistartion Result : " + proc.HasExited.ToString() + " " + (ButtonRegistrationErrorCode)proc.ExitCode);
                    }
                }
                catch (Exception e)
                {
                    ExportLogManager.WriteLog("Error:" + registerExePath + " " + e.ToString());
                }
            }
            return result;
        }

        /// <summary>
        /// コマンドライン引数として安全に引用符で囲む
        /// </summary>
        /// <param name="value">引数の値</param>
        /// <returns></returns>
        private static string QuoteArgument(string value)
        {
            if (value == null)
            {
                value = string.Empty;
            }

            // Follows the usual Windows argument-splitting rules, where backslashes matter only
            // before a quote. A run of backslashes is held back until the next character: before a
            // literal quote it is doubled plus one, before anything else it is copied as is, and
            // at the end it is doubled before the closing quote. A null value becomes an empty
            // quoted pair.
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }

                if (ch == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    sb.Append('\\', backslashes);
                }
                sb.Append(ch);
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        /// <summary>
        /// 16進数から10進数に変換
        /// </summary>
        /// <param name="val">16進数の値</param>
        /// <returns></returns>
        private static int ConvertHexToDec(string val)
        {
            try
            {
                // HexNumber accepts no 0x prefix or sign. Null, empty, non-hex or out-of-range
                // input throws and yields -1, and FFFFFFFF also parses to -1, so it too is sent as
                // an empty argument.
                return int.Parse(val, NumberStyles.HexNumber);
            }
            catch
            {
            }

            return -1;
        }

        /// <summary>
        /// IP取得
        /// </summary>
        /// <param name="ipaddress">IPアドレス</param>
        /// <param name="nodename">ノード名</param>
        /// <returns></returns>
        private static string GetIPAddress(string ipaddress, string nodename)
        {
            if (string.IsNullOrEmpty(ipaddress) && string.IsNullOrEmpty(nodename))
            {
                return string.Empty;
            }

            if (!string.IsNullOrEmpty(ipaddress))
            {
                return ipaddress;
            }

            string address = string.Empty;
            try
            {
                foreach (IPAddress adr in Dns.GetHostEntry(nodename).AddressList)
                {
                    // Takes the first IPv4 address from the lookup; if there is none or the lookup
                    // throws, the empty string goes back and the tool gets an empty address
                    // argument.
                    if (adr.AddressFamily.ToString().Equals(ProtocolFamily.InterNetwork.ToString()))
                    {
                        address = adr.ToString();
                        break;
                    }
                }
            }
            catch (Exception err)
            {
                ExportLogManager.WriteLog("Err GetIPAddress : " + err.ToString());
            }

            return address;
        }
    }
}
