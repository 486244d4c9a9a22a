namespace WeChatImageDatEncryption
{
    public class Encryption
    {
        #region 文件字节流异或加密与解密(返回字节流)
        /// <summary>
        /// 文件字节流异或加密与解密(返回字节流)
        /// </summary>
        /// <param name="filebuffer">文件字节流</param>
        /// <param name="key">密匙</param>
        /// <returns>返回处理后的字节流,注意:本方法返回的字节流不可强制转换成字符串;因为加密字节流转换成字符串后,会损失精度</returns>
        public static byte[] EnDeFile(byte[] filebuffer, int key)
        {
            byte[] DeBuffer = new byte[filebuffer.Length];
            for (int i = 0; i < filebuffer.Length; i++)
            {
                // XOR with the int then cast to byte, so only key's low byte matters; applying it
                // twice restores the input.
                DeBuffer[i] = (byte)((filebuffer[i] ^ key));
            }
            return DeBuffer;
        }
        #endregion
    }
}
