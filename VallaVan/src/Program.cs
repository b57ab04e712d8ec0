/*
 * Starts the app as a single instance: a named mutex is created as owned, and if another process
 * already holds that name, a notice is shown and Main returns before FormWork runs.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using WSocke2;
using DataSql;
using Newtonsoft.Json;

namespace VallaVan
{
    static class Program
    {
        #region 互斥，检测程序是否已经运行
        /// <summary>
        /// Static, so the mutex stays referenced for the whole run.
        /// </summary>
        private static Mutex mutex;
        #endregion
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            #region 互斥，检测程序是否已经运行
            bool ret;
            mutex = new Mutex(true, "CDEB4576-6AD7-A148-0A7F-B740E8A2D4DB", out ret);
            if (!ret)
            {
                MessageBox.Show("程序已经运行", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            #endregion
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormWork());

        }
    }
}
