using System;
using System.Collections;
using System.Web;
using System.Web.Mail;

using Certes.Diagnostics.EventFormatters;
using Certes.Diagnostics.DataFormatters;

namespace Certes.Diagnostics.Loggers {
    /// <summary>
    /// Provides the ability to send emails of events to an SMTP server.
    /// </summary>
    public class EmailLogger : Logger {
        private static Filter[] EMPTY_FILTER_ARRAY = new Filter[0];
        // SmtpMail's server is process-wide; each logger sets its own address under this lock.
        private static object smtpMonitor = new object();

        private EmailTemplate defaultTemplate = null;
        private ArrayList filtersList = new ArrayList();
        private Filter[] filtersArray = EMPTY_FILTER_ARRAY;
        private Hashtable filterTemplateMap = new Hashtable();
        private Hashtable templateFilterMap = new Hashtable();
        private string serverAddress = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailLogger"/> class that uses  a specific pattern 
        /// for internal message formatting.
        /// </summary>
        /// <remarks>The instance being created is unusable, because no email template has been
        /// set. In addition, the <see cref="ServerAddress"/> still needs to be set, before
        /// this instance can be used.</remarks>
        public EmailLogger() {
            // When no body is given, the default pattern is a blank line, the message, a blank
            // line, then the event's data.
            eventFormatter = new Diagnostics.EventFormatters.PatternEventFormatter(
                "\n" +
                "{msg}\n" +
                "\n" +
                "{data}\n");
            // The event's data is formatted as a tree.
            eventFormatter.DataFormatter = new TreeDataFormatter();
        }

        /// <summary>
        /// Initializes a new instace of the <see cref="EmailLogger"/> that uses specific pattern values
        /// in an <see cref="EmailTemplate"/> object.
        /// </summary>
        /// <param name="_from">The address from which emails will be sent.</param>
        /// <param name="_to">The email address to send emails to.</param>
        /// <param name="_cc">The carbon copy email address to send emails to [specify null to ignore].</param>
        /// <param name="_bcc">The blind carbon copy email address to send emails to [specify null to ignore].</param>
        /// <param name="_subject">The subject pattern. [specify null to ignore].</param>
        /// <param name="_body">The body pattern of each email sent.  It also doubles as the internal message format.</param>
        public EmailLogger(string _from, string _to, string _cc, string _bcc, string _subject, string _body) {
            // From, To and the body are required, while CC, BCC and the subject may be null.
            if(_from == null || _to == null || _body == null) throw new ArgumentNullException();
            defaultTemplate = new EmailTemplate(_from, _to, _cc, _bcc, _subject, _body);
            // The body is sent as UTF-8 plain text unless the template is changed later.
            defaultTemplate.BodyEncoding = System.Text.Encoding.UTF8;
            defaultTemplate.BodyFormat = MailFormat.Text;
            defaultTemplate.DataFormatter = new TreeDataFormatter();
            // The body pattern also serves as this logger's own formatter, so the two start out
            // the same.
            eventFormatter = new Diagnostics.EventFormatters.PatternEventFormatter(_body);
            eventFormatter.DataFormatter = new TreeDataFormatter();
        }

        /// <summary>
        /// Initializes a new instace of the <see cref="EmailLogger"/> that uses specific pattern values
        /// in an <see cref="EmailTemplate"/> object, and a specific SMTP server address.
        /// </summary>
        /// <param name="_serverAddress">The address of the SMTP server</param>
        /// <param name="_from">The email address from which emails will be sent.</param>
        /// <param name="_to">The email address to send emails to.</param>
        /// <param name="_cc"></param>
        /// <param name="_bcc"></param>
        /// <param name="_subject"></param>
        /// <param name="_body"></param>
        public EmailLogger(string _serverAddress, string _from, string _to, string _cc, string _bcc, string _subject, string _body) {
            // In this overload the server address is required as well.
            if(_serverAddress == null || _from == null || _to == null || _body == null) throw new ArgumentNullException();
            serverAddress = _serverAddress;
            defaultTemplate = new EmailTemplate(_from, _to, _cc, _bcc, _subject, _body);
            defaultTemplate.BodyEncoding = System.Text.Encoding.UTF8;
            defaultTemplate.BodyFormat = MailFormat.Text;
            defaultTemplate.DataFormatter = new TreeDataFormatter();
            eventFormatter = new Diagnostics.EventFormatters.PatternEventFormatter(_body);
            eventFormatter.DataFormatter = new TreeDataFormatter();
        }

        /// <summary>
        /// Initializes a new <see cref="EmailLogger"/> instance that uses an <see cref="EmailTemplate"/>
        /// with pattern strings "[{event_level:uc}] {message}" for the subject and the internal message format
        /// of an individual <see cref="Event"/> for the body.
        /// </summary>
        /// <param name="_from">The address from which emails will be sent.</param>
        /// <param name="_to">The email address to send emails to.</param>
        public EmailLogger(string _from, string _to) {
            if(_from == null || _to == null) throw new ArgumentNullException();
            // The level name is upper-cased and the message is shortened, so an error event gives
            // a subject like "[ERROR] Disk full".
            string subject = "[{ln:uc}] {msg:50w}";
            // The body is a blank line, the message, then the event's data.
            string body = "\n{msg}\n{data}";
            defaultTemplate = new EmailTemplate(_from, _to, null, null, subject, body);
            defaultTemplate.BodyEncoding = System.Text.Encoding.UTF8;
            defaultTemplate.BodyFormat = MailFormat.Text;
            defaultTemplate.DataFormatter = new TreeDataFormatter();
            eventFormatter = new Diagnostics.EventFormatters.PatternEventFormatter(body);
            eventFormatter.DataFormatter = new TreeDataFormatter();
        }

        /// <summary>
        /// Initializes a new <see cref="EmailLogger"/> instance that uses an <see cref="EmailTemplate"/> with 
        /// pattern strings "[{event_level:uc}] {message}" for the subject and the internal message format of an 
        /// individual <see cref="Event"/> for the body and it applies the specified SMTP server address.
        /// </summary>
        /// <param name="_serverAddress">The address of the SMTP server</param>
        /// <param name="_from">The address from which emails will be sent.</param>
        /// <param name="_to">The email address to send emails to.</param>
        public EmailLogger(string _serverAddress, string _from, string _to) {
            // In this overload the server address is required as well.
            if(_serverAddress == null || _from == null || _to == null) throw new ArgumentNullException();
            serverAddress = _serverAddress;
            string subject = "[{ln:uc}] {msg:50w}";
            string body = "\n{msg}\n{data}";
            defaultTemplate = new EmailTemplate(_from, _to, null, null, subject, body);
            defaultTemplate.BodyEncoding = System.Text.Encoding.UTF8;
            defaultTemplate.BodyFormat = MailFormat.Text;
            defaultTemplate.DataFormatter = new TreeDataFormatter();
            eventFormatter = new Diagnostics.EventFormatters.PatternEventFormatter(body);
            eventFormatter.DataFormatter = new TreeDataFormatter();
        }

        /// <summary>
        /// Gets or sets the default email template to use (if <see cref="Filter"/>
        /// objects aren't used or they all return false, the template is used).
        /// </summary>
        public EmailTemplate DefaultEmailTemplate {
            get {
                return defaultTemplate;
            }
            set {
                lock(monitor) {
                    // Null is refused only while the logger is open. Before it opens,
                    // AcquireResources reports a missing template instead.
                    if(value == null && IsOpen) throw new ArgumentNullException();
                    defaultTemplate = value;
                    // The new template's body is replaced by the formatter's pattern so the two
                    // stay the same. The cast throws if the formatter is not a
                    // PatternEventFormatter.
                    if(defaultTemplate != null) defaultTemplate.Body = ((PatternEventFormatter)eventFormatter).Pattern;
                }
            }
        }

        protected override bool UpdateEventFormatter(EventFormatter _eventFormatter) {
            // Only pattern formatters are accepted, because the template body is kept as a pattern
            // string.
            if(_eventFormatter == null || !(_eventFormatter is PatternEventFormatter)) return false;
            // The default template's body is set to the new formatter's pattern so it stays in
            // step with the formatter; a template set later takes the pattern in its setter.
            lock(monitor) { if(defaultTemplate != null) defaultTemplate.Body = ((PatternEventFormatter)_eventFormatter).Pattern; }
            return true;
        }

        /// <summary>
        /// Gets or sets the server address (typically something like "mailhost" or "smtp.someplace.com").
        /// </summary>
        public string ServerAddress {
            get { return serverAddress; }
            set {
                lock(monitor) {
                    // While the logger is open, a new address is applied at once.
                    if(IsOpen) {
                        if(value == null) throw new ArgumentNullException();
                        // SmtpMail.SmtpServer is static, so setting it here changes the server for
                        // every sender in the process.
                        SmtpMail.SmtpServer = value;
                    }
                    serverAddress = value;
                }
            }
        }

        /// <summary>
        /// Adds an <see cref="EmailTemplate"/> to be used instead of the <see cref="DefaultEmailTemplate"/>
        /// when the given <see cref="Filter"/> returns true.
        /// </summary>
        /// <param name="_template">The <see cref="EmailTemplate"/> to use for events that return true when tested with <paramref name="_filter"/>.</param>
        /// <param name="_filter">The <see cref="Filter"/> object used to test an event to see if <paramref name="_template"/> should be used.</param>
        public void AddEmailTemplate(EmailTemplate _template, Filter _filter) {
            if(_template == null || _filter == null) throw new ArgumentNullException();
            lock(monitor) {
                // Each filter maps to exactly one template, while one template may be reached
                // through several filters.
                if(filterTemplateMap.ContainsKey(_filter)) throw new ApplicationException("The specified " +
                    "filter is already mapped to a template");
                filtersList.Add(_filter);
                filterTemplateMap.Add(_filter, _template);
                // This reverse map lets a template be removed together with all of its filters.
                ArrayList list = (ArrayList)templateFilterMap[_template];
                if(list == null) {
                    list = new ArrayList();
                    templateFilterMap.Add(_template, list);
                }
                list.Add(_filter);
                // The array is rebuilt after every change as a snapshot, so Write can loop over it
                // without taking the lock.
                filtersArray = new Filter[filtersList.Count];
                filtersList.CopyTo(filtersArray);
            }
        }

        /// <summary>
        /// Removes all <see cref="Filter"/> objects and their associated template map to the
        /// specified template.
        /// </summary>
        /// <param name="_template">The <see cref="EmailTemplate"/> to remove</param>
        public void RemoveEmailTemplate(EmailTemplate _template) {
            if(_template == null) throw new ArgumentNullException();
            lock(monitor) {
                ArrayList list = (ArrayList)templateFilterMap[_template];
                // A template that was never added is ignored.
                if(list == null) return;
                for(int i = 0; i < list.Count; i++) {
                    Filter filter = (Filter)list[i];
                    filterTemplateMap.Remove(filter);
                    filtersList.Remove(filter);
                }
                templateFilterMap.Remove(_template);
                filtersArray = new Filter[filtersList.Count];
                filtersList.CopyTo(filtersArray);
            }
        }

        /// <summary>
        /// Removes the specified <see cref="Filter"/> object, and if the last <see cref="Filter"/>
        /// in its associated <see cref="EmailTemplate"/> list is removed, the associated <see cref="EmailTemplate"/>
        /// object is removed as well.
        /// </summary>
        /// <param name="_filter">The <see cref="Filter"/> to remove.</param>
        public void RemoveEmailTemplate(Filter _filter) {
            if(_filter == null) throw new ArgumentNullException();
            lock(monitor) {
                EmailTemplate template = (EmailTemplate)filterTemplateMap[_filter];
                // A filter that is not mapped to any template is ignored.
                if(template == null) return;
                filterTemplateMap.Remove(_filter);
                filtersList.Remove(_filter);
                ArrayList list = (ArrayList)templateFilterMap[template];
                list.Remove(_filter);
                // The template entry is dropped once its last filter is gone, so no empty lists
                // are left behind.
                if(list.Count == 0) templateFilterMap.Remove(template);
                filtersArray = new Filter[filtersList.Count];
                filtersList.CopyTo(filtersArray);
            }
        }

        /// <summary>
        /// Removes all <see cref="Filter"/> objects and their associated <see cref="EmailTemplate"/>
        /// objects from this instance.
        /// </summary>
        public void ClearEmailTemplates() {
            lock(monitor) {
                filtersList.Clear();
                filterTemplateMap.Clear();
                templateFilterMap.Clear();
                // The shared empty array is reused when nothing is left.
                filtersArray = EMPTY_FILTER_ARRAY;
            }
        }

        /// <summary>
        /// Gets the list of filter objects in array form.
        /// </summary>
        public Filter[] EmailTemplateFilters {
            get {
                lock(monitor) {
                    // An empty array has nothing a caller could change, so it is returned without
                    // a copy.
                    if(filtersArray.Length == 0) return filtersArray;
                    // A copy is returned so callers cannot change the array that Write reads.
                    Filter[] result = new Filter[filtersArray.Length];
                    Array.Copy(filtersArray, 0, result, 0, result.Length);
                    return result;
                }
            }
        }

        /// <summary>
        /// Gets the <see cref="EmailTemplate"/> map to the specified <see cref="Filter"/>.
        /// </summary>
        /// <param name="_filter"></param>
        public EmailTemplate GetEmailTemplate(Filter _filter) {
            if(_filter == null) throw new ArgumentNullException();
            lock(monitor) { return (EmailTemplate)filterTemplateMap[_filter]; }
        }

        /// <summary>
        /// This runs when the logger starts. It fails if the server address or the default template
        /// has not been set.
        /// </summary>
        protected override void AcquireResources() {
            if(serverAddress == null) throw new ApplicationException("No server address set-- cannot start");
            if(defaultTemplate == null) throw new ApplicationException("No default template set-- cannot start");
            // The static server is set to this logger's address.
            SmtpMail.SmtpServer = serverAddress;
        }

        protected override void Write(Event _event) {
            EmailTemplate template = defaultTemplate;
            // Filters are tried in the order they were added. The first filter that accepts the
            // event picks the template, and if none accepts it the default template is used.
            for(int i = 0; i < filtersArray.Length; i++) {
                Filter filter = filtersArray[i];
                if(filter.Accepts(_event)) {
                    template = (EmailTemplate)filterTemplateMap[filter];
                    // A filter removed since the snapshot maps to nothing, and the next ones are tried.
                    if(template != null) break;
                    template = defaultTemplate;
                }
            }
            // The mail is sent synchronously on the thread that writes the event, through this
            // logger's server.
            lock(smtpMonitor) {
                SmtpMail.SmtpServer = serverAddress;
                SmtpMail.Send(template.CreateMessage(_event, eventFormatter));
            }
        }
    }
}
