using Belviren.OLKernel.EventLogic;
using Belviren.OLKernel.EventWrapper;
using Belviren.OutlookCommon;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Belviren.OLKernel.ObjectLayer
{
    /// <summary>
    /// Klasse für mehr als nur Attachments für eine MaiItem...
    /// </summary>
    [LayerInterface(typeof(IAttachmentsLayer), true)]
    public class AttachmentsLayer:OlAbstractLayer, IAttachmentsLayer, IEnumerable<IAttachmentLayer>, System.Collections.IEnumerable
    {

        #region initialisation

        private Dictionary<string,  AttachmentLayer> _Attachments;
        private readonly List<AttachmentLayer> _ReplacedAttachments = new List<AttachmentLayer>();

        public AttachmentsLayer(OlAbstractLayer parent):base(parent)
        {

        }

        protected override object OlItem
        {
            get
            {
                if ((ParentLayer == null) || (!ParentLayer.IsValidObj))
                    return base.OlItem;

                return OlTools.ExecSynchronized(() =>
                {
                    using (OlReferenceHelper<MailItem> itemhelper = new OlReferenceHelper<MailItem>(ParentLayer.Item))
                    using (OlReferenceHelper<object> attachmentshelper = new OlReferenceHelper<object>(itemhelper?.OlObj?.Attachments))
                        return ComUtils.AddReference(attachmentshelper.ComObj);
                });
            }
        }

        /// <summary>
        /// Schreibschutz, der aus dem item gezogen wird. Set kopiert die protection ins item.
        /// </summary>
        public override bool IsWriteProtected
        {
            get 
            {
                if (ParentLayer != null )
                    return ParentLayer.IsWriteProtected;
                else
                    return false;
            }
            set 
            {
                if (ParentLayer != null )
                    ParentLayer.IsWriteProtected = value;
            }
        }

        public void ClearAttachmentList()
        {
            foreach (AttachmentLayer item in _ReplacedAttachments)
                item.Dispose();
            _ReplacedAttachments.Clear();

            if (_Attachments != null)
            {
                foreach (AttachmentLayer item in _Attachments.Values)
                    item.Dispose();

                _Attachments.Clear();
                _Attachments = null;
            }
        }

        protected void InitialReadAttachments()
        {
            if (_Attachments == null)
            {
                _Attachments = new Dictionary<string, AttachmentLayer>();
                OlTools.ExecSynchronized(readInitial);
            }
        }

        /// <summary>
        /// speichert jeden Anhang einmal in eine temporäre Datei und löscht diese wieder.
        /// </summary>
        private void readInitial()
        {
            using (GupComAutoRelease attachmentsRelease = new GupComAutoRelease(OlItem))
            {
                if (attachmentsRelease.ValidComObj)
                {
                    for (int i = 1; i <= Count; i++)
                    {
                        using (GupComAutoRelease attachmentRelease = new GupComAutoRelease((attachmentsRelease.Item as Microsoft.Office.Interop.Outlook.Attachments)[i]))
                        {
                            if (attachmentRelease.ValidComObj)
                            {
                                Microsoft.Office.Interop.Outlook.Attachment att = attachmentRelease.Item as Microsoft.Office.Interop.Outlook.Attachment;
                                string tempFile = System.IO.Path.GetTempFileName();
                                GupLogger.LogExpressionEX(() =>
                                {
                                    att.SaveAsFile(tempFile);
                                });
                                System.IO.File.Delete(tempFile);
                            }
                        }
                    }
                }
            }
        }

        protected void ReScanAttachments()
        {
            List<string> notDeleteItems = new List<string>();
            using (GupComAutoRelease attachmentsRelease = new GupComAutoRelease(OlItem))
            {
                OlTools.ExecSynchronized(() =>
                {
                    if (attachmentsRelease.ValidComObj)
                    {
                        for (int i = 1; i <= Count; i++)
                        {
                            using (GupComAutoRelease attachmentnameComAutoRelease = new GupComAutoRelease(((dynamic)attachmentsRelease.Item)[i]))
                            {
                                if(attachmentnameComAutoRelease.ValidComObj)
                                {
                                    Microsoft.Office.Interop.Outlook.Attachment att = attachmentnameComAutoRelease.Item as Microsoft.Office.Interop.Outlook.Attachment;
                                    using (AttachmentLayer attLayer = CreateLayer<AttachmentLayer, Microsoft.Office.Interop.Outlook.Attachment>(att))
                                    {
                                        if(attLayer == null)
                                        {
                                            Environment.Library.Log.LogError($"Can't create AttachmentLayer for {att.FileName}:{att.Index}");
                                            continue;
                                        }
                                        // weil evtl. der AttachmentName abgeschnitten wurde.
                                        string attPath = attLayer.AttachmentId;

                                        if(!_Attachments.Keys.Contains(attPath))
                                        {
                                            // es wurde neu aufgenommen, wir gehen aber davon aus, dass mir mit einem neuen Namen kamen
                                            var newAtt = AddAttachment(att) as AttachmentLayer;
                                            if (newAtt != null)
                                                attPath = newAtt.AttachmentId;
                                        }

                                        notDeleteItems.Add(attPath);
                                        continue;
                                    }
                                }
                            }
                        }
                    }
                });
            }

            List<string> toRemove = _Attachments != null ? new List<string>(_Attachments.Keys) : new List<string>();

            Environment.LogLayer.LogDetail($"{nameof(notDeleteItems)}: {string.Join(",",notDeleteItems)}");
            toRemove.RemoveAll((d) => notDeleteItems.Contains(d));

            foreach (string todel in toRemove)
            {
                Remove(todel);
            }
        }

        /// <summary>
        /// initialisiert die AttachmentListe, aus dem Item...
        /// </summary>
        protected void ReadAttachmentsFromItem()
        {

            InitialReadAttachments();

            // und sollte sich was dran geändert haben, wird die Liste angepasst.
            ReScanAttachments();
        }


        #endregion


        #region attachment list implemenatiom

        private AttachmentLayer CreateAttachmentLayer(Microsoft.Office.Interop.Outlook.Attachment att)
        {
            // und das attachment beschaffen
            return OlTools.ExecSynchronized(() =>
            {
                AttachmentLayer attLayer = CreateLayer<AttachmentLayer, Microsoft.Office.Interop.Outlook.Attachment>(att);
                if (attLayer == null)
                {
                    Environment.Library.Log.LogError($"Unable to get Attachment for 'Attachments'-Collection '{new string(att.FileName.Take(3).ToArray())}', '{att.Index}'!");
                }
                else
                {
                    if (!string.IsNullOrEmpty(attLayer.AttachmentId))
                    {
                        // irgendwie kommt es vor, dass ein attObj ohne filenamen und index aus der Collection genommen wird.
                        // damit kann man nichts anfangen.
                        // offensichtlich wird beim Speicher in einen temporären Ordner schon was gelockt, sodass bei LogDetail einfach 
                        // ein SaveAsFile ausgeführt wird. Damit sind die Daten vorhanden.
                        // Deshalb hatte ich das vorher auch nicht gesehen, dass ich da blanke Daten eingelesen habe, weil ich immer direkt was auf diese 
                        // Daten gemacht habe...
                        try
                        {
                            attLayer.GetTemporaryFilePath();
                        }
                        catch (System.Exception)
                        {
                            // dank unverer UII gibt es keine feste Definition, ob der Anhang geholt werden kann. 
                            // gehe davon aus, das ein Logdetail eine Art dump ist....
                            // problem trat mit 9.2.21228.3-32-Bit auf.
                        }
                        AttachmentLayer oldLayer;
                        if (_Attachments.TryGetValue(attLayer.AttachmentId, out oldLayer) && !ReferenceEquals(oldLayer, attLayer))
                            _ReplacedAttachments.Add(oldLayer);
                        _Attachments[attLayer.AttachmentId] = attLayer;
                        return attLayer;
                    }
                }
                // Aufräumen, wenn kein richtiges Dateiitem vorhanden ist...
                attLayer?.Dispose();
                return null;
            });
        }

        public void InitAttachmentEvents(MailItem item, EventLogicBase<IMailItemLayer> logicToAdd)
        {
            if (logicToAdd != null)
                OlTools.ExecSynchronized(() =>
                    logicToAdd.RegisterWrapper(EventFactory.GetItemEvent<MailBeforeAttachmentWriteToTempFile>(item,
                    new ItemEvents10CancelHandlerWithItem((ItemEvents10EventWrapper w, object i, ref bool c) =>
                    {
                        AddAttachment(i as Microsoft.Office.Interop.Outlook.Attachment);
                    }))));
        }

        /// <summary>
        /// fügt ein vorhanden Attachment ein.
        /// </summary>
        /// <param name="att"></param>
        /// <returns></returns>
        protected IAttachmentLayer AddAttachment(Microsoft.Office.Interop.Outlook.Attachment att)
        {
            return OlTools.ExecSynchronized(() =>
            {
                AttachmentLayer attLayer = CreateAttachmentLayer(att);
                if (attLayer != null)
                {
                    attLayer.LookupMapis();
                    attLayer.AssignParentLayer(this);
                }
                return attLayer;
            });
        }

        /// <summary>
        /// Sucht ein Attachment anhand des gleichen Index...
        /// Braucht deshalb keine ComAutoRelease, weil er es sofort ggf. aus der Liste entfernt...
        /// Leider weiß die Sache nicht, ob man die Sache mal nicht behalten will, blos wenn man TempFilePath() aufruft
        /// </summary>
        /// <param name="att"></param>
        /// <returns></returns>
        protected AttachmentLayer Find(Microsoft.Office.Interop.Outlook.Attachment att)
        {
            return OlTools.ExecSynchronized(() =>
            {
                ReadAttachmentsFromItem();
                using (AttachmentLayer attLayer = CreateLayer<AttachmentLayer, Microsoft.Office.Interop.Outlook.Attachment>(att))
                {
                    if (attLayer == null)
                    {
                        Environment.Library.Log.LogError($"Unable to get Attachment for 'Attachments'-Collection '{att.FileName}'{att.Index}'!");
                        return null;
                    }
                    string attPath = attLayer.AttachmentId;
                    if(!string.IsNullOrEmpty(attPath))
                        if (_Attachments.ContainsKey(attPath))
                            return _Attachments[attPath];
                }
                return null;
            });
        }

        /// <summary>
        /// An dieser Stelle wird das attachment erstmal auf der Platte ergänzt, damit es in der Liste ist.
        /// </summary>
        /// <param name="attachmentfile">ganzer Pfad des Anhangs</param>
        public IAttachmentLayer AddAttachment(string attachmentfile, Dictionary<string, object> mapiProps)
        {
            return OlTools.ExecSynchronized(() =>
            {
                Microsoft.Office.Interop.Outlook.Attachment newAttach = null;

                AttachmentLayer retAtt;

                try
                {
                    // damit wir nicht mitten im Vorgang beim hinzufügen noch ins parent eingearbeitet werden....
                    // damit "dirty" vorher gebildet werden kann.
                    ReadAttachmentsFromItem();

                    using (GupComAutoRelease commonAtt = new GupComAutoRelease(OlItem))
                    {
                        using (new LogEvent.DurationLog("Add attachment"))
                        {
                            Environment.Library.Log.LogDetail($"File to attach is '{System.IO.File.ReadAllBytes(attachmentfile).Length}' bytes.");
                            GupLogger.LogExpressionEX(() =>
                            {
                                newAttach = ((dynamic)commonAtt.Item).Add(attachmentfile, OlAttachmentType.olByValue);
                            });
                        }
                    }

                    if (newAttach != null)
                    {
                        // nichmal als normales Attachment einlesen.
                        retAtt = Find(newAttach);
                        if (retAtt == null)
                            return null;

                        if (mapiProps == null)
                            return retAtt;

                        foreach (string key in mapiProps.Keys)
                        {
                            try
                            {
                                retAtt.SetMapiProperty(key, mapiProps[key]);
                            }
                            catch (System.Exception ex)
                            {
                                GupLogger.LogException(ex);
                            }
                        }

                        retAtt.LookupMapis();

                        return retAtt;
                    }
                }
                finally
                {
                    ComUtils.ReleaseComObject(newAttach);
                }

                return null;
            });
        }

        /// <summary>
        /// löscht einen Anhang aus der Liste bzw. aus der CollectionsStruktur, inkl. Dispose
        /// </summary>
        /// <param name="path"></param>
        protected void Remove(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                if (_Attachments.ContainsKey(path))
                {
                    _Attachments[path].Dispose();
                    _Attachments.Remove(path);
                }
            }
        }

        /// <summary>
        /// Entfert ein Attachment aus der Liste und aus dem Item.
        /// </summary>
        /// <param name="attLayer"></param>
        public void RemoveAttachment(IAttachmentLayer attLayer)
        {
            OlTools.ExecSynchronized(() =>
            {
                using (GupComAutoRelease item = new GupComAutoRelease(OlItem))
                {
                    ((dynamic)item.Item).Remove(attLayer.Index);
                }
            });
            // ein vorher liegender Dispose, hat den Fehler im o.g. Stmt. Attachment.Delete() ausgelöst,
            // weil bereits detachiert...
            attLayer.Delete();
        }

        public override void Dispose()
        {
            if (!IsDisposed)
            {
                ClearAttachmentList();
            }
            base.Dispose();
        }

        #endregion

        #region enumerable implementation

        protected int Count { get => this.GetProp<int>(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public System.Collections.Generic.IEnumerator<AttachmentLayer> GetEnumerator()
        {
            ReadAttachmentsFromItem();
            return _Attachments.Values.GetEnumerator();
        }

        System.Collections.Generic.IEnumerator<IAttachmentLayer> System.Collections.Generic.IEnumerable<IAttachmentLayer>.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void RemoveAttachments(Predicate<IAttachmentLayer> predicate)
        {
            IEnumerable<IAttachmentLayer> toRemove = this.Where(d => predicate(d));
            if (toRemove != null && toRemove.Count() > 0)
                foreach (IAttachmentLayer att in toRemove)
                    RemoveAttachment(att);
        }

        public void LogAttachments(IBasicLogger logger)
        {
            if(_Attachments == null)
                logger.LogError("Anhänge nicht geholt. Muss explizit gemacht werden.");
            else
                logger.LogDetail("Anzahl Anhänge: " + _Attachments.Count.ToString());

            if (_Attachments != null)
                try
                {
                    foreach (var att in _Attachments.Values)
                    {
                        logger.LogDetail(att.ToString());
                    }
                }
                catch (System.Exception ex)
                {
                    logger.LogException(ex);
                }
        }

        #endregion

        #region IAttachment

        public IEnumerable<IAttachmentLayer> GetAttachments(string displayName)
        {
            List<IAttachmentLayer> att = new List<IAttachmentLayer>();
            if(string.IsNullOrEmpty(displayName))
                return att;

            displayName = displayName.ToLower();

            if (_Attachments == null)
                ReadAttachmentsFromItem();

            //im Originalstring wird auch kleingeschrieben. Deshalb bei diesem Vergleich vorher auch klein.
            // so ist nicht zu unterscheiden, ob es mit einem großgeschriebenen string gefunden wird...
            foreach (var att1 in _Attachments.Values)
            {
                if (att1.FileName.ToLower() == displayName)
                    att.Add(att1);
            }
            return att;
        }

        IEnumerable<IAttachmentLayer> IAttachmentsLayer.Attachments
        {
            get
            {
                ReadAttachmentsFromItem();
                return _Attachments.Values;
            }
        }

        #endregion
    }


}
