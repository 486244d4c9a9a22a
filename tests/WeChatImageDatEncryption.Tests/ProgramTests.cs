using System.Diagnostics;
using System.Text;
using Xunit;

namespace WeChatImageDatEncryption.Tests
{
    public class ProgramTests
    {
        static string program = typeof(Encryption).Assembly.Location;
        static string dataDir = Path.Combine(Path.GetDirectoryName(program), "Data");

        /// <summary>
        /// 像用户一样启动程序，输入 input，读取输出直到 done 为真，然后结束进程
        /// </summary>
        static string Run(string input, Func<string, bool> done)
        {
            var info = new ProcessStartInfo("dotnet", program)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8
            };
            using var process = Process.Start(info);
            process.StandardInput.Write(input);
            process.StandardInput.Flush();
            var output = new StringBuilder();
            var reading = Task.Run(() =>
            {
                int c;
                // done is checked before each read, so the loop stops once the expected text
                // appears.
                while (!done(output.ToString()) && (c = process.StandardOutput.Read()) >= 0)
                {
                    output.Append((char)c);
                }
            });
            bool finished = reading.Wait(TimeSpan.FromSeconds(60));
            // The program keeps prompting for input, so it never exits on its own.
            process.Kill();
            Assert.True(finished && done(output.ToString()), output.ToString());
            return output.ToString();
        }

        [Fact]
        public void DecryptsEveryDatFileIntoData()
        {
            // Leftover files from an earlier run would break the file count checked below.
            if (Directory.Exists(dataDir))
            {
                Directory.Delete(dataDir, true);
            }
            string dir = Directory.CreateTempSubdirectory().FullName;
            var images = new[] { new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x10 }, new byte[] { 0xFF, 0xD8, 0x7F, 0x5A } };
            for (int i = 0; i < images.Length; i++)
            {
                // Each .dat is every byte XORed with 0x5A (0xFF becomes 0xA5); both images start
                // FF D8, and the second holds 0x5A, which encodes as 0x00.
                File.WriteAllBytes(Path.Combine(dir, "img" + i + ".dat"), images[i].Select(b => (byte)(b ^ 0x5A)).ToArray());
            }
            // A non-.dat file must be skipped, so Data ends with only the two images.
            File.WriteAllBytes(Path.Combine(dir, "other.txt"), images[0]);

            Run(dir + "\n", o => o.Contains("所有文件已处理完成"));

            for (int i = 0; i < images.Length; i++)
            {
                Assert.Equal(images[i], File.ReadAllBytes(Path.Combine(dataDir, "img" + i + ".jpg")));
            }
            Assert.Equal(images.Length, Directory.GetFiles(dataDir).Length);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ReportsWrongInputAndAsksAgain()
        {
            string empty = Directory.CreateTempSubdirectory().FullName;

            // Three rejected inputs plus the first prompt give four prompts, so five pieces.
            string output = Run("\n" + Path.Combine(empty, "missing") + "\n" + empty + "\n", o => o.Split("请输入文件目录：").Length == 5);

            Assert.Contains("不存在此目录！", output);
            Assert.Contains("该目录下不存在dat文件", output);
            Directory.Delete(empty);
        }
    }
}
