/*
 * Adds a QR code block to printed bill and cash cheques. At construction, ChequeContent.json in
 * the plugin data folder is created with default text, or test-parsed if it already exists. The
 * printing handlers build a URL from QrUrl, CompanyBranchId and the cheque guid and pass it to
 * MakeQr. MakeQr reads the JSON again and returns the lines before, the QR code and the lines
 * after. The handlers wrap these in a doc element placed after the cheque or the footer.
 */
using LormeDor.Plugins.Front.Ixvania.DTOs;
using LormeDor.Plugins.Front.Ixvania.Properties;
using Newtonsoft.Json;
using Resto.Framework.Common.Print.Tags.Xml;
using Resto.Front.Api;
using Resto.Front.Api.Data.Cheques;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Xml.Linq;

namespace LormeDor.Plugins.Front.Ixvania.Observers
{
    public class PrintingObserver : IDisposable
    {
        private readonly CompositeDisposable _subscriptions;

        public PrintingObserver()
        {
            // Runs before the subscriptions so the content file exists before the first print
            // reads it.
            CreateChequeJson();
            _subscriptions = new CompositeDisposable();
            _subscriptions.Add(PluginContext.Notifications.BillChequePrinting
            .Subscribe(AddQrToBill));
            _subscriptions.Add(PluginContext.Notifications.CashChequePrinting
            .Subscribe(AddQrToCash));
            PluginContext.Log.Info("PrintingObserver started");
        }

        private CashCheque AddQrToCash(Guid guid)
        {
            try
            {
                CashCheque Cheque = new CashCheque();
                // A QrUrl value U, branch id B and guid G produce U/B/G.
                string qr = string.Format("{0}/{1}/{2}", AppSettings.Default.QrUrl, AppSettings.Default.CompanyBranchId, guid);

                // MakeQr's elements are wrapped in one doc root because each cheque slot takes a
                // single XElement.
                XElement xElement = new XElement("doc");
                XElement[] qRXElements = MakeQr(qr);
                xElement.Add(qRXElements);

                // Cash cheques put the block in AfterCheque; bills use AfterFooter.
                Cheque.AfterCheque = xElement;

                return Cheque;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(String.Format("addToQr{0}", e));
                // Errors are logged and null is returned, so nothing is thrown into the print
                // notification.
                return null;
            }
        }

        /// <summary>
        /// Follows the same flow as the cash handler but is static and also logs on success.
        /// </summary>
        private static BillCheque AddQrToBill(Guid guid)
        {
            try
            {
                BillCheque Cheque = new BillCheque();
                string qr = string.Format("{0}/{1}/{2}", AppSettings.Default.QrUrl, AppSettings.Default.CompanyBranchId, guid);

                XElement xElement = new XElement("doc");
                XElement[] qRXElements = MakeQr(qr);
                xElement.Add(qRXElements);

                Cheque.AfterFooter = xElement;
                PluginContext.Log.Info("QR Нпечатан.");
                return Cheque;
            }
            catch (Exception e)
            {
                PluginContext.Log.Error(String.Format("addToQr{0}", e));
                return null;
            }
        }

        /// <summary>
        /// Each line is centred and printed in F0, F1 or F2 according to its FontSize. Any other
        /// size skips that line and logs a warning, so the result can be shorter than the input.
        /// </summary>
        private static List<XElement> MakeTextLinesQr(List<ChequeLine> ChequeLines)
        {
            List<XElement> bline = new List<XElement>();
            foreach (ChequeLine cLine in ChequeLines)
            {
                Resto.Framework.Common.Print.Tags.Xml.Center center;
                if (cLine.FontSize == 0)
                {
                    center = new Resto.Framework.Common.Print.Tags.Xml.Center(new F0(cLine.Text.ToString()));
                    bline.Add(center);
                }
                else if (cLine.FontSize == 1)
                {
                    center = new Resto.Framework.Common.Print.Tags.Xml.Center(new F1(cLine.Text.ToString()));
                    bline.Add(center);
                }
                else if (cLine.FontSize == 2)
                {
                    center = new Resto.Framework.Common.Print.Tags.Xml.Center(new F2(cLine.Text.ToString()));
                    bline.Add(center);
                }
                else
                {
                    PluginContext.Log.Warn("Размер шрифта в конфигурации должен быть 0, 1 или 2. Проверьте файл конфигурации чеков.");
                }
            }
            return bline;
        }

        public static XElement[] MakeQr(string qr)
        {
            try
            {
                ChequeDTO chequeDTO;

                // The file is read on every call, so edits to ChequeContent.json show on the next
                // printed cheque without a restart.
                using (StreamReader reader = new StreamReader(Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "ChequeContent.json")))
                {
                    chequeDTO = JsonConvert.DeserializeObject<ChequeDTO>(reader.ReadToEnd());
                }

                List<XElement> response = new List<XElement>();

                // The order is fixed: ChequeLinesBefore, then the QR code, then ChequeLineAfter.
                response.AddRange(MakeTextLinesQr(chequeDTO.ChequeLinesBefore));
                response.Add(new QRCode(qr));
                response.AddRange(MakeTextLinesQr(chequeDTO.ChequeLineAfter));

                PluginContext.Log.Info("QR код успешно сформирован");

                return response.ToArray();
            }
            catch (Exception ex)
            {
                PluginContext.Log.Error($"Error in MakeQr {ex}");
                // Any failure, such as a missing or malformed file, is logged and returns null
                // instead of throwing to the caller.
                return null;
            }
        }

        private static void CreateChequeJson()
        {
            string path = Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "ChequeContent.json");
            // An existing file is never overwritten, so local edits survive restarts; only whether
            // it parses is checked.
            if (!File.Exists(path))
            {
                using (StreamWriter writer = new StreamWriter(path, false))
                {
                    // The "\n" entries are lines meant to print as blank spacers.
                    writer.WriteLine(
        "{\"ChequeLinesBefore\":[" +
        "{\"Text\":\"Оплатить счёт\",\"FontSize\":2}, " +
        "{\"Text\":\"Получить Кэшбэк\",\"FontSize\":1}, " +
        "{\"Text\":\"Оставить чаевые\",\"FontSize\":1}, " +
        "{\"Text\":\"Чтобы начислить или списать баллы, \",\"FontSize\":0}, " +
        "{\"Text\":\"оплатить счёт в один клик и оставить\",\"FontSize\":0}, " +
        "{\"Text\":\"чаевые - наведите камеру на QR код\",\"FontSize\":0}," +
        "{\"Text\":\"\\n\",\"FontSize\":0}, " +
        "{\"Text\":\"Scan QR code to pay or leave a tip\",\"FontSize\":0}, " +
        " {\"Text\":\"\\n\",\"FontSize\":0}],\"ChequeLineAfter\":[{\"Text\":\"\\n\",\"FontSize\":0} , {\"Text\":\"Powered by IXVANIA.example\",\"FontSize\":1}]}");
                }
            }
            else
            {
                try
                {
                    using (StreamReader reader = new StreamReader(Path.Combine(PluginContext.Integration.GetDataStorageDirectoryPath(), "ChequeContent.json")))
                    {
                        JsonConvert.DeserializeObject<ChequeDTO>(reader.ReadToEnd());
                    }
                }
                catch
                {
                    // A parse failure is only reported. The observer still starts, and MakeQr
                    // keeps failing on each print until the file parses.
                    PluginContext.Operations.AddErrorMessage("Error DeserializeObject ChequeContent.json", "Ixvania", null);
                    PluginContext.Log.Error($"Error DeserializeObject ChequeContent.json");
                }
            }
        }

        public void Dispose()
        {
            PluginContext.Log.Info("PrintingObserver Disposed");
            _subscriptions.Dispose();
        }
    }
}
