/*
 * Post stores each message as a QUEUED in-message and queues its processing on one background
 * thread, so messages are handled one at a time in the order they were posted. Process works on a
 * copy of the item's info and runs Check: the XML is parsed, the root is checked, the signature is
 * matched by trying each canonical form with each digest, then receiver, type, sender and
 * duplicates are checked before Registry.Register. The in-message then becomes REGISTERED or
 * REJECTED, and an acknowledgement or exception out-message visible to the sender's party is
 * stored. A failure while checking or building the reply becomes an internal error. Dispose stops
 * taking work and waits up to ten seconds for the worker.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using CYVANO.Xml;
using CYVANO.Xml.Documents;
using CYVANO.Xml.Documents.Messages;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;

namespace RepositoryServer
{
    /// <summary>
    /// Takes posted messages: stores each as a QUEUED in-message, then (one at a time, on its own
    /// thread) checks and parses it, registers it or rejects it, and answers the sender with an
    /// out-message holding an acknowledgement or an exception.
    /// </summary>
    public sealed class Processor : IDisposable
    {
        private readonly Store _store;
        private readonly ServerSettings _settings;
        private readonly Registry _registry;
        private readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private readonly Thread _worker;

        public Processor(Store store, ServerSettings settings)
        {
            _store = store;
            _settings = settings;
            _registry = new Registry(store);
            _worker = new Thread(() =>
            {
                foreach (var work in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        work();
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine("Processing failed: " + e);
                    }
                }
            }) { IsBackground = true, Name = "message processing" };
            _worker.Start();
        }

        public InMessageInfo Post(AccountSettings account, byte[] xml, Attachment attachment)
        {
            var now = DateTime.Now;
            var info = new InMessageInfo
            {
                Id = _store.NewId(_store.InMessages),
                Date = now,
                SenderId = account.Party,
                StatusDate = now,
                Status = "QUEUED",
                HasAttachment = attachment != null,
            };
            var item = _store.Add(_store.InMessages, info, xml, attachment, new[] { account.Party });
            var posted = (InMessageInfo)item.Info;
            _queue.Add(() => Process(item, account));
            return posted;
        }

        public void Dispose()
        {
            _queue.CompleteAdding();
            _worker.Join(TimeSpan.FromSeconds(10));
        }

        private void Process(Item inItem, AccountSettings account)
        {
            var draft = (InMessageInfo)inItem.Info.Copy();
            XrMessage header = null, message = null;
            XrErrorInfo error;
            try
            {
                error = Check(inItem, account, draft, out header, out message);
            }
            catch (Exception e)
            {
                error = XrErrorInfo.E_INTERNAL_ERROR(e.Message);
            }

            var now = DateTime.Now;
            draft.Status = error == null ? "REGISTERED" : "REJECTED";
            draft.StatusDate = now;
            _store.Change(inItem, draft, null, inItem.Current.Attachment);

            var receiver = account.Party;
            var replyId = _store.NewId(_store.OutMessages);
            XrOutgoingMessage reply;
            try
            {
                reply = error == null
                    ? (XrOutgoingMessage)new XrOutAcknowledgement(receiver, message, inItem.Id, draft.MessageId ?? "", replyId)
                    : new XrOutException(error, replyId, XmlToolkit.SystemOwnCode, receiver, header?.CorrelationId ?? "", inItem.Id, draft.MessageId ?? "");
                reply.ToXml();
            }
            catch (Exception e)
            {
                reply = new XrOutException(XrErrorInfo.E_INTERNAL_ERROR(e.Message), replyId, XmlToolkit.SystemOwnCode, receiver, "", inItem.Id, draft.MessageId ?? "");
            }
            var replyInfo = new OutMessageInfo
            {
                Id = replyId,
                Date = now,
                InReplyTo = inItem.Id,
                Receiver = receiver,
                MessageType = reply.MessageType.ToString(),
            };
            _store.Add(_store.OutMessages, replyInfo, Encoding.UTF8.GetBytes(reply.ToXml()), null, new[] { receiver });
        }

        /// <summary>Null when the message is registered, else the error it is rejected with.</summary>
        private XrErrorInfo Check(Item inItem, AccountSettings account, InMessageInfo draft, out XrMessage header, out XrMessage message)
        {
            header = message = null;
            var xml = inItem.Current.Xml;
            try
            {
                header = new XrMessage(xml);
            }
            catch (Exception e)
            {
                return XrErrorInfo.E_MALFORMED_XML(e.Message);
            }
            var payload = header[XmlToolkit.XpRoot];
            if (header.XDoc.Root?.Name != XmlToolkit.rtsrep + "signedDocument" || payload == null)
                return XrErrorInfo.E_MALFORMED_XML("The document is not an rtsrep:signedDocument holding a message in rtsrep:document");

            draft.MessageId = NullIfEmpty(header.MessageId.Id);
            draft.CorrelationId = NullIfEmpty(header.CorrelationId);
            draft.ParentCorrelationId = NullIfEmpty(header.ParentCorrelationId);
            draft.IsCorrection = header[XmlToolkit.XpIsCorrection]?.AsString?.Trim() == "true";

            var signatureError = CheckSignature(header, account);
            if (signatureError != null)
                return signatureError;

            message = XrMessageFactory.GetXrMessage(xml);
            if (message == null)
                return header.SendTo != XmlToolkit.SystemOwnCode
                    ? XrErrorInfo.E_INCORRECT_RECEIVER($"Messages go to {XmlToolkit.SystemOwnCode}, not to \"{header.SendTo}\"")
                    : XrErrorInfo.E_INCORRECT_MESSAGE_TYPE($"{payload.XElement.Name.LocalName} is not a message the repository registers");
            draft.MessageType = message.MessageType.ToString();

            if (_settings.FindParty("REP", message.SentBy) == null)
                return XrErrorInfo.E_SENDER_DOESNT_EXIST($"No party has the REP code \"{message.SentBy}\"");
            if (message.SentBy != account.Party)
                return XrErrorInfo.E_SENDER_IS_NOT_VALID($"{account.Login} sends for {account.Party}, not for {message.SentBy}");

            if (draft.MessageId != null && IsDuplicate(inItem, draft))
            {
                draft.IsDuplicate = true;
                return XrErrorInfo.E_DUPLICATED_MESSAGE($"Message {draft.MessageId} of {draft.SenderId} is registered already");
            }

            return _registry.Register(ref message, draft, inItem.Current.Attachment);
        }

        private bool IsDuplicate(Item inItem, InMessageInfo draft)
        {
            lock (_store.Sync)
                return _store.InMessages.Items.Values.Any(i => i != inItem && i.Info is InMessageInfo other &&
                    other.SenderId == draft.SenderId && other.MessageId == draft.MessageId && other.Status == "REGISTERED");
        }

        /// <summary>
        /// The signature value is a detached CMS signature over the digest of the signed content in
        /// canonical form; the digest and canonical form the sender chose are found by trying each.
        /// </summary>
        private static XrErrorInfo CheckSignature(XrMessage message, AccountSettings account)
        {
            var signature = message.Signature;
            if (string.IsNullOrEmpty(signature?.SignatureValue))
                return XrErrorInfo.E_NOT_SIGNED("The message carries no rtsrep:signature");

            byte[] value;
            try
            {
                value = Convert.FromBase64String(signature.SignatureValue);
            }
            catch (FormatException)
            {
                return XrErrorInfo.E_NOT_SIGNED("The signature value is not Base64");
            }

            var signer = SignerOf(message.SignedContent, value);
            if (signer == null)
                return XrErrorInfo.E_NOT_SIGNED("The signature does not match the signed content");
            if (!string.IsNullOrEmpty(account.Certificate) && Hex(signer.Thumbprint) != Hex(account.Certificate))
                return XrErrorInfo.E_CERTIFICATE_NOT_REGISTERED($"Certificate {signer.Thumbprint} is not registered for {account.Login}");
            return null;
        }

        private static X509Certificate2 SignerOf(XrElement content, byte[] signatureValue)
        {
            var canonicalForms = new List<byte[]>();
            foreach (XrDocumentCanonicalizerAlgorithm algorithm in Enum.GetValues(typeof(XrDocumentCanonicalizerAlgorithm)))
            {
                try
                {
                    var form = content.CanonicalizeXml(algorithm);
                    if (!canonicalForms.Any(f => f.SequenceEqual(form)))
                        canonicalForms.Add(form);
                }
                catch (Exception)
                {
                    // an algorithm this content cannot take is not the one it was signed with
                }
            }

            foreach (var form in canonicalForms)
            {
                foreach (var digest in new IDigest[] { new Sha1Digest(), new Sha256Digest(), new Gost3411Digest(), new Gost3411_2012_256Digest(), new Gost3411_2012_512Digest() })
                {
                    var hash = new byte[digest.GetDigestSize()];
                    digest.BlockUpdate(form, 0, form.Length);
                    digest.DoFinal(hash, 0);
                    try
                    {
                        var cms = new SignedCms(new ContentInfo(hash), true);
                        cms.Decode(signatureValue);
                        cms.CheckSignature(true);
                        return cms.SignerInfos[0].Certificate;
                    }
                    catch (Exception)
                    {
                        // not this digest
                    }
                }
            }
            return null;
        }

        private static string Hex(string thumbprint) =>
            new string(thumbprint.Where(Uri.IsHexDigit).Select(char.ToUpperInvariant).ToArray());

        internal static string NullIfEmpty(string value) => string.IsNullOrEmpty(value) ? null : value;
    }
}
