using System;
using System.Web.Mail;
using System.Text;
using Certes.Diagnostics.Common.Pattern;
using Certes.Diagnostics.EventFormatters;
using Certes.Diagnostics.Common.Pattern.Patterns;
using Certes.Diagnostics.DataFormatters;

namespace Certes.Diagnostics.Loggers {
    /// <summary>
    /// Represents a template for sending email messages that correspond
    /// to a <see cref="Event"/> instance that has been logged to a <see cref="EmailLogger"/> instance,.
    /// </summary>
    public sealed class EmailTemplate {
        // constants
        private const string BLANK_STRING = "";

        // static fields
        private static PatternParser bodyParser = new PatternParser(true, true, true, true, true);

        // fields
        private string from, to, cc, bcc, subject;
        /// <summary>
        /// Each address and subject string is parsed into a pattern when it is set, so messages are
        /// formatted without parsing again.
        /// </summary>
        private Common.Pattern.Pattern fromPattern, toPattern, ccPattern, bccPattern, subjectPattern;
        private string body;
        private PatternEventFormatter bodyPattern;
        private MailFormat bodyFormat = MailFormat.Text;
        private Encoding bodyEncoding = Encoding.UTF8;
        private DataFormatter dataFormatter;
        private object monitor = new object();

        private EmailTemplate() {

        }

        /// <summary>
        /// Initializes a new {EmailTemplate} object from the following values.
        /// </summary>
        /// <param name="_from">The address from which emails will be sent.</param>
        /// <param name="_to">The email address to send emails to.</param>
        /// <param name="_cc">The carbon copy email address to send emails to [specify null to ignore].</param>
        /// <param name="_bcc">The blind carbon copy email address to send emails to [specify null to ignore].</param>
        /// <param name="_subject">The subject pattern.  Specify null to ignore and use the [empty] default subject.</param>
        /// <param name="_body">The body pattern, specifying null will <see cref="ArgumentNullException"/>.</param>
        public EmailTemplate(string _from, string _to, string _cc, string _bcc, string _subject, string _body) {
            // The data formatter must be set before Body, because the Body setter copies it onto
            // the body pattern.
            dataFormatter = new TreeDataFormatter();
            From = _from;
            To = _to;
            CC = _cc;
            BCC = _bcc;
            Subject = _subject;
            // Body is assigned last. A null body throws, after the other fields have already been
            // set.
            Body = _body;
        }

        /// <summary>
        /// Gets or sets a value specifieing the format of the email (defaults to EmailFormat.Text). 
        /// </summary>
        public MailFormat BodyFormat {
            get { return bodyFormat; }
            set { bodyFormat = value; }
        }

        /// <summary>
        /// Gets or sets a value specifieing the encoding type of the email. 
        /// </summary>
        public Encoding BodyEncoding {
            get { return bodyEncoding; }
            set {
                // A null encoding is refused, so every message always gets an encoding.
                if(value == null) throw new ArgumentNullException();
                bodyEncoding = value;
            }
        }

        /// <summary>
        /// Gets or sets the from address.
        /// </summary>
        public string From {
            get { return from; }
            set {
                // From is required, so a null value is refused.
                if(value == null) throw new ArgumentNullException();
                lock(monitor) {
                    from = value;
                    fromPattern = new SummaryPattern(from);
                }
            }
        }
        /// <summary>
        /// Gets or sets the to address.
        /// </summary>
        public string To {
            get { return to; }
            set {
                // To is required, so a null value is refused.
                if(value == null) throw new ArgumentNullException();
                lock(monitor) {
                    to = value;
                    toPattern = new SummaryPattern(to);
                }
            }
        }
        /// <summary>
        /// Gets or sets the cc address.  Specify null to ignore the cc address.
        /// </summary>
        public string CC {
            get { return cc; }
            set {
                lock(monitor) {
                    if(value == null) {
                        cc = null;
                        ccPattern = null;
                    }
                    else {
                        // The pattern is built before the field is assigned, so if the value fails
                        // to parse the old values are kept.
                        ccPattern = new SummaryPattern(value);
                        cc = value;
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the bcc address.  Specify null to ignore the bcc address.
        /// </summary>
        public string BCC {
            get { return bcc; }
            set {
                lock(monitor) {
                    if(value == null) {
                        bcc = null;
                        bccPattern = null;
                    }
                    else {
                        // The pattern is built before the field is assigned, so if the value fails
                        // to parse the old values are kept.
                        bccPattern = new SummaryPattern(value);
                        bcc = value;
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the subject pattern.  Specify null to use the default empty subject.
        /// </summary>
        public string Subject {
            get { return subject; }
            set {
                lock(monitor) {
                    if(value == null) {
                        subject = null;
                        subjectPattern = null;
                    }
                    else {
                        // The pattern is built before the field is assigned, so if the value fails
                        // to parse the old values are kept.
                        subjectPattern = new SummaryPattern(value);
                        subject = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the body pattern.
        /// </summary>
        public string Body {
            get { return body; }
            set {
                if(value == null) throw new ArgumentNullException();
                lock(monitor) {
                    // A new formatter is built each time the body is set, and it keeps the current
                    // data formatter; it is used only once that is set.
                    PatternEventFormatter pattern = new PatternEventFormatter(value);
                    pattern.DataFormatter = dataFormatter;
                    bodyPattern = pattern;
                    body = value;
                }
            }
        }
        /// <summary>
        /// Sets the DataFormatter that is applied to all
        /// logged data objects in this <see cref="EmailTemplate.Body"/> pattern
        /// where the logged data object is "collapsed" with the field codes are applied.
        /// </summary>
        public DataFormatter DataFormatter {
            set {
                if(value == null) throw new ArgumentNullException();
                lock(monitor) {
                    // The body pattern always exists at this point, because the public constructor
                    // sets Body.
                    bodyPattern.DataFormatter = value;
                    dataFormatter = value;
                }
            }
        }

        /// <summary>
        /// Creates an e-mail <see cref="MailMessage"/> using the pattern strings in this instance
        /// given a specific <see cref="Event"/> and its associated <see cref="EventFormatter"/> instance.
        /// </summary>
        /// <param name="_event">The <see cref="Event"/> to format</param>
        /// <param name="_formatter">The <see cref="EventFormatter"/> used for formatting <paramref name="_event"/></param>
        public MailMessage CreateMessage(Event _event, EventFormatter _formatter) {
            if(_event == null) throw new ArgumentNullException();
            MailMessage message = new MailMessage();
            // Every address is produced from the event, so one template can send different mails
            // for different events.
            message.From = fromPattern.Format(_event);
            Common.Pattern.Pattern pattern = toPattern;
            message.To = pattern.Format(_event);
            pattern = ccPattern;
            // CC, BCC and the subject are only set when their pattern exists. Otherwise the
            // message keeps its own default.
            if(pattern != null) message.Cc = pattern.Format(_event);
            pattern = bccPattern;
            if(pattern != null) message.Bcc = pattern.Format(_event);
            pattern = subjectPattern;
            if(pattern != null) message.Subject = pattern.Format(_event);
            // The body is made with this template's own pattern, not with the formatter that was
            // passed in.
            message.Body = bodyPattern.Format(_event);
            Level level = _event.Level;
            // Warning and above are sent as high priority, levels above Verbose as normal, and
            // Verbose and below as low.
            if(level >= Level.Warning) message.Priority = MailPriority.High;
            else if(level > Level.Verbose) message.Priority = MailPriority.Normal;
            else message.Priority = MailPriority.Low;
            message.BodyFormat = bodyFormat;
            message.BodyEncoding = bodyEncoding;
            return message;
        }
    }
}
