using System;
using System.Runtime.InteropServices;

namespace FendaTix
{
    /// <summary>
    /// 削除するためにすべてクラスファイル
    /// </summary>
    public class RemoveBrotherHelp
    {

        ///------------------------------------------------------------
        /// dllの読み込みで削除実行
        ///------------------------------------------------------------
        [DllImport("BrotherHelpReg\\SetBrHelpReg.dll", EntryPoint = "RemoveReg", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RemoveReg(String section);

        //自動起動処理
        [DllImport("BrotherHelpReg\\SetBrHelpReg.dll", EntryPoint = "RemoveAutorunReg", CharSet = CharSet.Ansi, SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RemoveAutorunReg(String filePath);        
    }

}
