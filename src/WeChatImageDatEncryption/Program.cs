using System;
using System.IO;

namespace WeChatImageDatEncryption
{
    class Program
    {
        static string dirPath;
        static int jpgFileHead = 0xFF; //jpg的十六进制头 
        static void Main(string[] args)
        {
            // Errors are printed and the prompt repeats; the loop has no exit.
            while (true)
            {
                try
                {
                    Console.Write("请输入文件目录：");
                    dirPath = Console.ReadLine();

                    if (string.IsNullOrEmpty(dirPath)) continue;
                    CheckDirPath();
                    DEFile();
                }
                catch (System.Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }
        static void Test(string orfilePath, string newfilepath, int key)
        {
            byte[] buffer = File.ReadAllBytes(orfilePath);
            byte[] endata = Encryption.EnDeFile(buffer, key);
            File.WriteAllBytes(newfilepath, endata);
            Console.WriteLine("处理完成");
        }
        static void DEFile()
        {
            string[] filesPath=Directory.GetFiles(dirPath,"*.dat");
            if (filesPath==null||filesPath.Length==0)
            {
                throw new Exception("该目录下不存在dat文件");
            }
            byte[] enByte = null;
            string newDirPath= AppDomain.CurrentDomain.BaseDirectory + "/Data";
            if (!Directory.Exists(newDirPath))
            {
                Directory.CreateDirectory(newDirPath);
            }
            // The key comes from the first file only and is reused for every file.
            int key=GetKey(filesPath[0], jpgFileHead);
            foreach (var item in filesPath)
            {
                // A failure here is reported and the remaining files still run.
                try
                {


                    enByte= Encryption.EnDeFile(File.ReadAllBytes(item),key);

                    // Files go to Data under the program directory, and same-named outputs are
                    // overwritten.
                    File.WriteAllBytes(newDirPath+"/"+new FileInfo(item).Name.Replace(".dat", ".jpg"),enByte);
                    Console.WriteLine(string.Format("{0}处理完成...",item));
                }
                catch (Exception ex)
                {
                    Console.WriteLine(string.Format("【{0}】文件处理异常,{1}", item,ex.Message));
                }

            }
            Console.WriteLine( "所有文件已处理完成");
        }
        static void CheckDirPath()
        {
            if (!Directory.Exists(dirPath))
            {
                throw new System.Exception("不存在此目录！");
            }
        }

        /// <summary>
        /// 获取图片文件密钥
        /// </summary>
        static int GetKey(string filePath, int fileHead)
        {
            if (!File.Exists(filePath))
            {
                throw new Exception("不存在此文件："+filePath);
            }
            // The first byte of a decoded JPG should equal fileHead, so XOR recovers the key:
            // stored 0x9A with head 0xFF gives key 0x65. An empty file throws here.
            return File.ReadAllBytes(filePath)[0] ^ fileHead;
        }
    }
}
