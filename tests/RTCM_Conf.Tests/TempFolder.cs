using System;
using System.IO;

namespace RTCM_Conf.Tests
{
    /// <summary>
    /// A folder of its own for each test, removed after it.
    /// </summary>
    public abstract class TempFolder : IDisposable
    {
        private readonly string folder = Directory.CreateTempSubdirectory("RTCM_Conf.Tests").FullName;

        protected string PathOf(string name)
        {
            return Path.Combine(folder, name);
        }

        protected string[] Files()
        {
            return Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }
    }
}
