/*
 * Wraps the incoming master agreement registration message and its amendment variant around an XML
 * document. Initialize caches the isCorrection, masterAgreement field and partyRelatedType
 * elements and wraps the party subtrees. GetPayload writes those cached elements back out under
 * masterAgreementRegistration or registeredMasterAgreement. CompareTo checks two such messages
 * against each other and, on a match, merges them into one document. The amendment subclass
 * changes only which root element is read and written, and adds an agreement date element. The
 * cached fields are state shared between reading and writing, so a value set on a detached element
 * reaches the XML only when the payload is generated again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using CYVANO.Xml.Documents.BasicElements;
using CYVANO.Xml.Matching;
namespace CYVANO.Xml.Documents.Messages
{
    /// <summary>
    /// Представляет входящее сообщение о регистрации генерального соглашения
    /// </summary>
    public class XrInMasterAgreement : XrIncomingMessage
    {
        #region Инициализация
        #region Поля
        /// <summary>
        /// Subtrees handed to the base class through ReconcilingRoots: the masterAgreement element
        /// and the partyRelatedType element, each added only when it was found.
        /// </summary>
        private List<XrElement> _reconcilingRoots;
        private XrElement _registrationMasterAgreementElement;
        private XrElement _masterAgreementElement;

        private XrElement _isCorrectionElement;
        private XrElement _masterAgreementIdElement;
        private XrElement _masterAgreementTypeElement;
        private XrElement _masterAgreementVersionElement;
        private XrElement _masterAgreementDateElement;
        private XrElement _partyRelatedTypeElement;
        #endregion
        /// <summary>
        /// Each constructor calls Initialize only after the base constructor has run, so every
        /// lookup in Initialize sees the parsed or newly built document.
        /// </summary>
        public XrInMasterAgreement(string xml)
            : base(xml)
        {
            Initialize();
        }

        public XrInMasterAgreement(byte[] data)
            : base(data)
        {
            Initialize();
        }

        public XrInMasterAgreement(string messageId, string sentBy, string sendTo, DateTime creationDateTime, string correlationId)
            : base(messageId, sentBy, sendTo, creationDateTime, correlationId)
        {
            Initialize();
        }

        /// <summary>
        /// RegistrationMasterAgreement is virtual, so when an amendment is constructed every lookup
        /// here already goes to amendmentMasterAgreement.
        /// </summary>
        private void Initialize()
        {
            // Falls back to a detached isCorrection element holding false when the document has
            // none, so IsCorrection never meets a null element.
            _isCorrectionElement
                = this["/rtsrep:signedDocument/rtsrep:document/*[1]/fpml:isCorrection"]
                  ?? XrElement.fpml("isCorrection", false);
            // These four field elements stay null when masterAgreement or the field itself is
            // absent; their setters create a detached element in that case.
            _masterAgreementIdElement = MasterAgreement?["rtsrep:masterAgreementId"];
            _masterAgreementTypeElement = MasterAgreement?["rtsrep:masterAgreementType"];
            _masterAgreementVersionElement = MasterAgreement?["rtsrep:masterAgreementVersion"];
            _masterAgreementDateElement = MasterAgreement?["rtsrep:masterAgreementDate"];
            _partyRelatedTypeElement = XrElement.rtsrep(RegistrationMasterAgreement, "partyRelatedType");

            // Parties are taken by position: the first masterAgreementParty child becomes party 1
            // and the second becomes party 2. A missing one leaves the property null, which
            // CompareMasterAgreementParties reports when the other message has it.
            var masterAgreementParty1 = RegistrationMasterAgreement?["rtsrep:masterAgreementParty[1]"];
            MasterAgreementParty1 = masterAgreementParty1 != null
                                        ? new XrMasterAgreementParty(masterAgreementParty1)
                                        : null;
            var masterAgreementParty2 = RegistrationMasterAgreement?["rtsrep:masterAgreementParty[2]"];
            MasterAgreementParty2
                = masterAgreementParty2 != null
                      ? new XrMasterAgreementParty(masterAgreementParty2)
                      : null;

            var nonreportingParty = RegistrationMasterAgreement?["rtsrep:nonreportingParty"];
            NonreportingParty = nonreportingParty != null
                                    ? new XrNonreportingParty(nonreportingParty)
                                    : null;
            
            // Built from scratch in Initialize, so it holds only the elements found at
            // construction.
            _reconcilingRoots = new List<XrElement>();
            if (MasterAgreement != null)
                _reconcilingRoots.Add(MasterAgreement);
            if(_partyRelatedTypeElement != null)
                _reconcilingRoots.Add(_partyRelatedTypeElement);
        }
        #endregion
        
        /// <summary>
        /// Корневые элементы для синхронизации
        /// </summary>
        protected override List<XrElement> ReconcilingRoots
        {
            get
            {
                return _reconcilingRoots;
            }
        }

        /// <summary>
        /// Корневой элемент обслуживающий модель генерального соглашения
        /// </summary>
        protected virtual string MasterAgreementElementName
        {
            get
            {
                return "registrationMasterAgreement";
            }
        }

        /// <summary>
        /// Верхний (корневой) элемент относящийся к генеральному соглашению
        /// </summary>
        protected virtual XrElement RegistrationMasterAgreement
        {
            // Cached after the first search; a null result is not cached, so the search repeats
            // while the element is missing.
            get
            {
                if(_registrationMasterAgreementElement == null)
                    _registrationMasterAgreementElement = this["//rtsrep:registrationMasterAgreement"];
                return _registrationMasterAgreementElement;
            }
        }

        /// <summary>
        /// Элемент содержащий информацию о генеральном соглашении
        /// </summary>
        public XrElement MasterAgreement
        {
            get
            {
                // Cached the same way. The lookup goes through the virtual
                // RegistrationMasterAgreement, so the amendment subclass finds masterAgreement
                // under its own root.
                if(_masterAgreementElement == null)
                    _masterAgreementElement = XrElement.rtsrep(RegistrationMasterAgreement, "masterAgreement");
                return _masterAgreementElement;
            }
        }
        
        /// <summary>
        /// Тип сообщения
        /// </summary>
        public override XrMessageType MessageType
        {
            get
            {
                return XrMessageType.MasterAgreement;
            }
        }

        /// <summary>
        /// Признак того, что генеральное соглашение является корректировкой
        /// </summary>
        public bool IsCorrection
        {
            get
            {
                return _isCorrectionElement.AsBool;
            }
            // Regenerates the document right after the change, because the element may be the
            // detached default from Initialize, which only the payload writer puts into the XML.
            set
            {
                _isCorrectionElement.AsBool = value;
                BuildXDoc();
            }
        }

        /// <summary>
        /// Предоставляет ссылочные предоставляющие отчетность
        /// </summary>
        public List<XrParty> ReportingParties
        {
            // Keeps parties whose Id starts with ReportingParty, the same prefix CompareTo gives
            // reporting party entries in a merged document (ReportingParty1, ReportingParty2,
            // ...). Returns null, not an empty list, when Parties is null.
            get
            {
                var parties = this.Parties;
                if(parties == null)
                    return null;
                return parties
                    .Where(i=>i.Id.StartsWith("ReportingParty"))
                    .ToList();
            }
        }

        /// <summary>
        /// Идентификатор генерального соглашения
        /// </summary>
        public string MasterAgreementId
        {
            get
            {
                return _masterAgreementIdElement?.AsString;
            }
            // When the element is missing, a new element is created but not attached to the tree;
            // it is written out the next time GetPayload builds the masterAgreement block.
            set
            {
                if (_masterAgreementIdElement == null)
                {
                    _masterAgreementIdElement = XrElement.rtsrep("masterAgreementId", value);
                }
                else
                {
                    _masterAgreementIdElement.AsString = value;
                }
            }
        }

        /// <summary>
        /// Вид генерального соглашения
        /// </summary>
        public string MasterAgreementType
        {
            get
            {
                return _masterAgreementTypeElement?.AsString;
            }
            // Same create-or-update rule as MasterAgreementId.
            set
            {
                if (_masterAgreementTypeElement == null)
                {
                    _masterAgreementTypeElement = XrElement.rtsrep("masterAgreementType", value);
                }
                else
                {
                    _masterAgreementTypeElement.AsString = value;
                }
            }
        }

        /// <summary>
        /// Версия генерального соглашения
        /// </summary>
        public string MasterAgreementVersion
        {
            get
            {
                return _masterAgreementVersionElement?.AsString;
            }
            // Same create-or-update rule as MasterAgreementId.
            set
            {
                if (_masterAgreementVersionElement == null)
                {
                    _masterAgreementVersionElement = XrElement.rtsrep("masterAgreementVersion", value);
                }
                else
                {
                    _masterAgreementVersionElement.AsString = value;
                }
            }
        }

        /// <summary>
        /// Дата генерального соглашения
        /// </summary>
        public DateTime MasterAgreementDate
        {
            // A missing element reads as DateTime.MinValue instead of null.
            get
            {
                return _masterAgreementDateElement?.AsDateTime
                       ?? DateTime.MinValue;
            }
            // A new element gets only the date part in year-month-day form with the invariant
            // culture, so any time of day in value is dropped. An existing element is updated
            // through AsDateTime.
            set
            {
                if (_masterAgreementDateElement == null)
                {
                    _masterAgreementDateElement = XrElement.rtsrep("masterAgreementDate",
                        value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
                }
                else
                {
                    _masterAgreementDateElement.AsDateTime = value;
                }
            }
        }

        /// <summary>
        /// Связанная сторона
        /// </summary>
        public string PartyRelatedType
        {
            get
            {
                return _partyRelatedTypeElement.AsString;
            }
            set
            {
                _partyRelatedTypeElement.AsString = value;
            }
        }

        /// <summary>
        /// CompareTo replaces both party blocks on the merged copy; whatever object is assigned
        /// here is what GetPayload writes.
        /// </summary>
        public XrMasterAgreementParty MasterAgreementParty1 { get; set; }

        public XrMasterAgreementParty MasterAgreementParty2 { get; set; }

        public XrNonreportingParty NonreportingParty { get; set; }

        /// <summary>
        /// Null here, so the base payload has no agreement date; the amendment subclass turns this
        /// into a stored property and fills it in its Initialize.
        /// </summary>
        protected virtual XrElement AgreementDateElement
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        /// <summary>
        /// Исключительно для паттерна Visitor
        /// </summary>
        /// <param name="visitor"></param>
        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }

        /// <summary>
        /// Заполняет часть XDoc
        /// </summary>
        /// <returns></returns>
        protected override XElement GetPayload(bool registeredInformation)
        {
            // registeredInformation chooses between two forms. The registry form is
            // registeredMasterAgreement with the registry header. The message form is
            // masterAgreementRegistration with the fpml version, header, isCorrection flag and
            // correlations.
            return registeredInformation
                       ? GetPayloadForRegistry()
                       : GetPayloadForMessage();
        }

        private XElement GetPayloadForMessage()
        {
            // Every optional part goes through ?., so an absent element or party is simply left
            // out. The wrapper name comes from MasterAgreementElementName, so amendments are
            // written under amendmentMasterAgreement.
            return new XElement(XmlToolkit.rtsrep + "masterAgreementRegistration",
                WriteFpmlVersionAttribute(),

                WriteHeader(),
                WriteIsCorrection(IsCorrection),
                WriteCorrelations(),
                XrElement.rtsrep(
                    MasterAgreementElementName,
                    XrElement.rtsrep("masterAgreement",
                        _masterAgreementIdElement?.XElement,
                        _masterAgreementTypeElement?.XElement,
                        _masterAgreementVersionElement?.XElement,
                        _masterAgreementDateElement?.XElement
                        ),
                    MasterAgreementParty1?.XElement,
                    MasterAgreementParty2?.XElement,
                    NonreportingParty?.XElement,
                    _partyRelatedTypeElement?.XElement,
                    AgreementDateElement?.XElement),
                WriteParties()
                );
        }

        private XElement GetPayloadForRegistry()
        {
            // Unlike the message form, the id, type and partyRelatedType elements are used without
            // a null check, so they must exist when registry output is requested.
            return new XElement(XmlToolkit.rtsrep + "registeredMasterAgreement",
                WriteHeaderForRegistry(),
                XrElement.rtsrep(
                    MasterAgreementElementName,
                    XrElement.rtsrep("masterAgreement",
                        _masterAgreementIdElement.XElement,
                        _masterAgreementTypeElement.XElement,
                        _masterAgreementVersionElement?.XElement,
                        _masterAgreementDateElement?.XElement
                        ),
                    MasterAgreementParty1?.XElement,
                    MasterAgreementParty2?.XElement,
                    NonreportingParty?.XElement,
                    _partyRelatedTypeElement.XElement,
                    AgreementDateElement?.XElement),
                WriteParties()
                );
        }

        /// <summary>
        /// Adds this type's checks to the base comparison and, when everything matches, builds a
        /// merged document from both messages into result.MergedXml.
        /// </summary>
        public override XrMessageMatchingResult CompareTo(XrIncomingMessage otherMessage,
                                                          IXrProcessingContext context)
        {
            if (this.GetType() != otherMessage.GetType())
                throw new ArgumentException(
                    string.Format("Unable to compare message of type {0} with message of type {1}", GetType(),
                                  otherMessage.GetType()), "otherMessage");
            if(context == null)
                throw new ArgumentNullException("context", string.Format("Unable to compare messages without {0}", typeof(IXrProcessingContext).Name));
            var other = (XrInMasterAgreement) otherMessage;
            // The base comparison runs first. The masterAgreement subtrees are then compared
            // element by element, and a partyRelatedType mismatch is recorded as mandatory under a
            // fixed XPath.
            var result = base.CompareTo(other, context);
            var comparer = XrElementComparer.Create(this.MasterAgreement, other.MasterAgreement);
            result.AddXpathComparisonResults(comparer.Compare());
            if (PartyRelatedType != other.PartyRelatedType)
            {
                result.AddMandatoryElementsDifference(new XrXpathComparisonResult("/rtsrep:signedDocument/rtsrep:document/rtsrep:masterAgreementRegistration/rtsrep:registrationMasterAgreement/rtsrep:partyRelatedType", ReconciliationType.Mandatory, PartyRelatedType, other.PartyRelatedType));
            }

            CompareMasterAgreementParties(other, result);
            // Any difference that leaves the result unmatched stops here, so no merged document is
            // built.
            if (!result.Matched)
                return result;
            // The merge starts from a copy of this message, created as the same concrete class so
            // that an amendment stays an amendment.
            var mergedXml = CreateAppropriateClassInstance(this.ToXml());
            // Elements that differ only in optionally reconciled fields are dropped from the copy
            // rather than taking one side's value.
            if (result.OptionallyReconciliationElementsDifferences.Count > 0)
            {
                var xpaths = result.OptionallyReconciliationElementsDifferences.Select(i => i.XPath).ToList();
                foreach (var xpath in xpaths)
                {
                    mergedXml[xpath]?.XElement.Remove();
                }
            }
            // Parsed again so that the copy's cached fields and party wrappers point into the
            // pruned tree.
            mergedXml = CreateAppropriateClassInstance(mergedXml.XDoc.ToString());
            // The copy's party blocks and signature are discarded; new party blocks built from
            // both messages take their place below.
            mergedXml.MasterAgreementParty1?.XElement?.Remove();
            mergedXml.MasterAgreementParty2?.XElement?.Remove();
            mergedXml.Signature = null;
            // Only the entry whose Id equals XmlToolkit.SystemOwnCode is kept. ToArray is needed
            // because the loop below removes entries from this same Parties collection.
            var partiesToRemove =
                mergedXml.Parties
                         .Where(party => party.Id != XmlToolkit.SystemOwnCode)
                         .ToArray();
            
            //В любом случае удаляем участников с ссылками на документы и общего контрагента
            foreach (var partyToRemove in partiesToRemove)
            {
                // Both the XML element and the list entry are removed, so the party cannot come
                // back from either side.
                partyToRemove.XElement?.Remove();
                mergedXml.Parties.Remove(partyToRemove);
            }
            // A sender counts as a counterparty when it is that party itself or, according to the
            // processing context, holds a letter of attorney from it.
            Func<string, string, bool> IsCounterparty = (sender, party) => sender == party || context.HasLetterOfAttorney(party, sender);

            // Counterparty repository codes are resolved through this message's own party
            // references.
            var counterparty1Code = GetParty(MasterAgreementParty1.Href).PartyId;
            var counterparty2Code = GetParty(MasterAgreementParty2.Href).PartyId;
            // Each side's data is taken from the message sent by that side or its proxy. Example:
            // this message is sent by A, the other by B, party 1 is A and party 2 is B, so party 1
            // comes from this and party 2 from other. If this message were sent by B instead, A's
            // test fails for this, so party 1 comes from other; B's test fails for other, so party
            // 2 comes from this.
            XrInMasterAgreement messageFor1Counterparty
                = IsCounterparty(SentBy, counterparty1Code) ? this : other;
            XrInMasterAgreement messageFor2Counterparty
                = IsCounterparty(otherMessage.SentBy, counterparty2Code) ? other : this;
            // ReportingParty numbering runs across both sides. addedParties maps a repository
            // PartyId to the single XrParty entry made for it, so a party that appears more than
            // once is listed once.
            int reportingPartyIndex = 0;
            var addedParties = new Dictionary<string,XrParty>();
            // Each new block takes the master agreement id from the message of the side it
            // describes; its reference is overwritten in the loop below.
            mergedXml.MasterAgreementParty1 = new XrMasterAgreementParty(MasterAgreementParty1.Href,
                messageFor1Counterparty.MasterAgreementParty1.MasterAgreementId);
            mergedXml.MasterAgreementParty2 = new XrMasterAgreementParty(MasterAgreementParty2.Href,
                messageFor2Counterparty.MasterAgreementParty2.MasterAgreementId);
            //Последовательно обрабатываем участников со ссылками на документы и генерируем ссылки на них в итоговом документе
            
            //Проверяем генерируем ссылки на стороны(участников)
            foreach (var taggedData in new[]{new{Num = 1, mergedParty = mergedXml.MasterAgreementParty1, sourceMessage = messageFor1Counterparty, partyMessageParty = messageFor1Counterparty.MasterAgreementParty1},
                                             new{Num = 2, mergedParty = mergedXml.MasterAgreementParty2, sourceMessage = messageFor2Counterparty, partyMessageParty = messageFor2Counterparty.MasterAgreementParty2}})
            {
                // The counterparty gets the id Party1 or Party2 unless its PartyId was already
                // added, in which case the existing entry is reused.
                var partyMessagePartyInfo = taggedData.sourceMessage.GetParty(taggedData.partyMessageParty.Href);
                XrParty mergedXmlPartyInfo;
                if (!addedParties.TryGetValue(partyMessagePartyInfo.PartyId, out mergedXmlPartyInfo))
                {
                    mergedXmlPartyInfo = new XrParty(
                        string.Format("Party{0}", taggedData.Num), 
                        partyMessagePartyInfo.PartyId, partyMessagePartyInfo.PartyName);
                    addedParties[partyMessagePartyInfo.PartyId] = mergedXmlPartyInfo;
                }
                //Добавляем ссылки на поставщиков данных в контексте участника
                taggedData.mergedParty.Href = mergedXmlPartyInfo.Id;
                // Example: side 1 lists reporting parties R and S, side 2 lists R. R becomes
                // ReportingParty1 and S becomes ReportingParty2, and side 2's block points at
                // ReportingParty1 again. A reporting party whose PartyId matches a counterparty
                // points at that Party entry instead.
                foreach (var reportingParty in taggedData.partyMessageParty.ReportingParties)
                {
                    var reportingPartyInfo = taggedData.sourceMessage.GetParty(reportingParty.Href);
                    XrParty mergedXmlReportingPartyInfo;
                    if (!addedParties.TryGetValue(reportingPartyInfo.PartyId, out mergedXmlReportingPartyInfo))
                    {
                        mergedXmlReportingPartyInfo = new XrParty(
                            string.Format("ReportingParty{0}", ++reportingPartyIndex), 
                            reportingPartyInfo.PartyId, reportingPartyInfo.PartyName);
                        addedParties[reportingPartyInfo.PartyId] = mergedXmlReportingPartyInfo;
                    }
                    // Product types are copied one by one. Each Add on the new element appends a
                    // productType child, and adding the element to the party's list appends it
                    // under masterAgreementParty.
                    var mergedXmlReportingParty = new XrReportingParty(mergedXmlReportingPartyInfo.Id);
                    foreach (var productType in reportingParty.ProductTypes)
                    {
                        mergedXmlReportingParty.ProductTypes.Add(productType);
                    }
                    taggedData.mergedParty.ReportingParties.Add(mergedXmlReportingParty);
                }

            }
            // Parties are added only after both sides are processed, once for each distinct
            // PartyId.
            foreach (var party in addedParties)
            {
                mergedXml.Parties.Add(party.Value);
            }
            // After Rebuild, the XML is parsed again through XrMessageFactory, so MergedXml is a
            // new instance built from the final text.
            mergedXml.Rebuild();
            result.MergedXml = (XrIncomingMessage) XrMessageFactory.GetXrMessage(mergedXml.ToXml());
            return result;
        }

        /// <summary>
        /// Returns a new instance of the same concrete class for the two known types, and null for
        /// any other subclass.
        /// </summary>
        private XrInMasterAgreement CreateAppropriateClassInstance(string xml)
        {
            if (GetType() == typeof (XrInMasterAgreement))
                return new XrInMasterAgreement(xml);
            if (GetType() == typeof (XrInMasterAgreementAmendment))
                return new XrInMasterAgreementAmendment(xml);
            return null;
        }

        /// <summary>
        /// Records unbound differences for each party slot: the slot is present in one message but
        /// not the other, or both are present but resolve to different repository PartyIds. A
        /// reference that does not resolve yields a null PartyId, so two unresolved references
        /// compare equal.
        /// </summary>
        private void CompareMasterAgreementParties(XrInMasterAgreement otherMa, XrMessageMatchingResult result)
        {
            Action<int, XrMasterAgreementParty, XrMasterAgreementParty, XrMessage, XrMessage> comparePartyByAgreementId
                = (i, m, o, mMessage, oMessage) =>
                {
                    if (m == null && o != null)
                        result.AddNotXpathBindedDifference(string.Format(
                            "Message from {0} has a masterAgreementParty for party {1} while message from {2} doesn't.",
                            oMessage.SentBy, i, mMessage.SentBy));
                    if (m != null && o == null)
                        result.AddNotXpathBindedDifference(string.Format(
                            "Message from {0} has a masterAgreementParty для стороны {1}, while message from {2} doesn't.",
                            mMessage.SentBy, i, oMessage.SentBy));
                    if (m != null && o != null)
                    {
                        var mParty = mMessage.GetParty(m.Href)?.PartyId;
                        var oParty = oMessage.GetParty(o.Href)?.PartyId;
                        if (mParty != oParty)
                            result.AddNotXpathBindedDifference(
                                string.Format(
                                    "Message from {0} has party {1} with repository code {2} while message from {3} has party {4} with repository code {5}.",
                                    mMessage.SentBy, i, mParty, oMessage.SentBy, i, oParty));
                    }
                };
            comparePartyByAgreementId(1, MasterAgreementParty1, otherMa.MasterAgreementParty1, this, otherMa);
            comparePartyByAgreementId(2, MasterAgreementParty2, otherMa.MasterAgreementParty2, this, otherMa);
            // A nonreportingParty difference is recorded only when this message lacks the element
            // and the other message has it.
            if ((NonreportingParty == null) && otherMa.NonreportingParty != null)
                result.AddNotXpathBindedDifference(string.Format("Message from {0} has a nonreportingParty while message from {1} hasn't", otherMa.SentBy, SentBy));
        }

        private void CompareMasterAgreementParties()
        {
        }
    }

    /// <summary>
    /// Amendment variant with the same fields, read from amendmentMasterAgreement and written back
    /// under that name, plus an fpml agreementDate element inside that block.
    /// </summary>
    public class XrInMasterAgreementAmendment : XrInMasterAgreement
    {
        public XrInMasterAgreementAmendment(string xml)
            : base(xml)
        {
            Initialize();
        }

        public XrInMasterAgreementAmendment(byte[] data)
            : base(data)
        {
            Initialize();
        }

        public XrInMasterAgreementAmendment(string messageId, string sentBy, string sendTo, DateTime creationDateTime, string correlationId)
            : base(messageId, sentBy, sendTo, creationDateTime, correlationId)
        {
            Initialize();
        }

        /// <summary>
        /// Runs after the base Initialize, which has already read the base fields from
        /// amendmentMasterAgreement. It then stores the agreementDate element that GetPayload adds
        /// at the end of the block.
        /// </summary>
        private void Initialize()
        {
            var amendmentMasterAgreement = this.RegistrationMasterAgreement;
            this.AgreementDateElement = XrElement.fpml(amendmentMasterAgreement, "agreementDate");
        }

        public override XrMessageType MessageType
        {
            get
            {
                return XrMessageType.MasterAgreementAmendment;
            }
        }

        /// <summary>
        /// Not cached: the document is searched again on every call.
        /// </summary>
        protected override XrElement RegistrationMasterAgreement
        {
            get
            {
                return this["//rtsrep:amendmentMasterAgreement"];
            }
        }

        /// <summary>
        /// Дата регистрации внесения изменений
        /// </summary>
        public DateTime AgreementDate
        {
            get
            {
                return this.AgreementDateElement.AsDate;
            }
            set
            {
                this.AgreementDateElement.AsDate = value;
            }
        }

        protected override XrElement AgreementDateElement
        {
            get;
            set;
        }

        protected override string MasterAgreementElementName
        {
            get
            {
                return "amendmentMasterAgreement";
            }
        }

        /// <summary>
        /// Исключительно для паттерна Visitor
        /// </summary>
        /// <param name="visitor"></param>
        public override void Accept(IXrMessageProcessor visitor)
        {
            visitor.Handle(this);
        }
    }
}
