/*
 * Extends the scheduled-report action so a report can be saved to a folder, emailed, or both. It
 * keeps its own report settings and flags, and turns them into zero, one or two send entries.
 * SetActionSetting fills the folder, SMTP list, server index and mail info in one call.
 */
using System;
using ApplicationFrame;
using Gardalor.Archiving;
using Gardalor.Email;
using Localization;
using System.Linq;
using Gardalor;
using Gardalor.ScheduledReports;
using System.Collections.Generic;

namespace Gardalor.Action_
{
    [Serializable]
    [GardalorSerializable]
    public class ReportAction : MailSendScheduledReportAction
    {
        private string _folderPath;
        private bool _needSendToEmail;
        private bool _needSaveInFolder;
        private List<SmtpServer> _smtpServers = null;
        private IScheduledReportSettings _reportSettings;

        public ReportAction()
            : base()
        {
           // An empty MailInfo means a new action has non-null mail details before
           // SetActionSetting is called.
           MailInfo = new MailInfo(string.Empty, string.Empty, string.Empty);
        }

        /// <summary>
        /// The sender address comes from the chosen server only when the index is within the list.
        /// An out-of-range index, including -1, gives an empty sender but is still stored as
        /// SelectedServerIndex.
        /// </summary>
        public void SetActionSetting(string addressTo, string folderPath, int serverIndex, List<SmtpServer> servers, bool needSendToToEmail, bool needSaveInFolder)
        {
            FolderPath = folderPath;
            _needSendToEmail = needSendToToEmail;
            _needSaveInFolder = needSaveInFolder;
            SmtpServers = servers;
            SelectedServerIndex = serverIndex;
            var addressFrom = (serverIndex >= 0 && serverIndex < servers.Count) ? SmtpServers[serverIndex].CreateAdressFrom() : string.Empty;
            MailInfo = new MailInfo(addressFrom, addressTo, string.Empty);
        }

        /// <summary>
        /// Reads and writes this class's own _reportSettings field, not the base class field.
        /// </summary>
        public override IScheduledReportSettings ReportSettings
        {
            get
            {
                return _reportSettings;
            }
            set
            {
                _reportSettings = value;
            }
        }

        public string FolderPath
        {
            get { return _folderPath; }
            set { _folderPath = value; }
        }

        public bool NeedSendToEmail
        {
            get { return _needSendToEmail; }
            set { _needSendToEmail = value; }
        }

        public bool NeedSaveInFolder
        {
            get
            {
                return _needSaveInFolder;
            }
            set
            {
                _needSaveInFolder = value;
            }
        }

        /// <summary>
        /// The file entry comes before the mail entry. If both flags are false, the result is an
        /// empty list. The mail entry indexes SmtpServers by SelectedServerIndex, so a valid index
        /// is needed when emailing is on.
        /// </summary>
        public override IEnumerable<IScheduledReportSettingsForSend> CreateReportSettingsForSend()
        {
            var actionsForReportToSend = new List<IScheduledReportSettingsForSend>();

            if (_needSaveInFolder)
            {
                actionsForReportToSend.Add(new FileScheduledReportSettingsForSend(ReportSettings, FolderPath, AnalystId));
            }

            if (_needSendToEmail)
            {
                actionsForReportToSend.Add(new MailScheduledReportSettingsForSend(ReportSettings, SmtpServers[SelectedServerIndex], MailInfo, AnalystId));
            }
            
            return actionsForReportToSend;
        }
    }
}
