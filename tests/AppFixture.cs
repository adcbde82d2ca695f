using System;
using System.IO;
using Android.App;
using Android.OS;
using SylaVo.Data.SqlContentProvider;
using SylaVo.DataAccess;
using Xunit;

namespace SylaVo.Tests
{
    // One app a test run, booted on the stand-in over a fresh data folder, as the device boots it.
    public class AppFixture : IDisposable
    {
        public readonly string DataDir = Path.Combine(Path.GetTempPath(), "reader-tests-" + Guid.NewGuid().ToString("N"));
        public readonly Activity Context = new Activity();

        public AppFixture()
        {
            global::Android.App.Application.Start(DataDir);
            MiroviaSqlCpDatabase.Initialize(Context);
            MiroviaRepository.Initialize(MiroviaSqlCpDatabase.AppSystemDb);
        }

        public MiroviaRepository Repo
        {
            get { Looper.PrepareMainLooper(); return MiroviaRepository.AppSystemRepo; }
        }

        public void Dispose()
        {
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("App")]
    public class AppCollection : ICollectionFixture<AppFixture> { }
}
