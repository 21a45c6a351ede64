/*
 * Adds text to the body of the mail layer given at construction: at the start, at the end, or in
 * place of the whole body. Plain-text mails are changed through the layer's Body string. HTML
 * mails are changed through the Word document of the mail's inspector, inside
 * OlTools.ExecSynchronized. Any other body format leaves the mail unchanged. Exceptions are
 * logged, not thrown, and the Word range and document COM references are released on every path.
 */
using System;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Word = Microsoft.Office.Interop.Word;
using Belviren.OLKernel;
using Belviren.OLKernel.ObjectLayer;
using Belviren.OLKernel.ItemProcessor;
using Belviren.Tools.Logging;
using Belviren.Tools;

namespace Belviren.OLCryptoEngine.ItemProcessor
{
    /// <summary>
    /// Insert mail text to a mail item
    /// </summary>
    public partial class BodyInsertProcessor : IItemProcessor, IDisposable
    {

        /// <summary>
        /// Value for settings how text should be insert in a mail
        /// </summary>
        public enum ETextInsertType
        {
            /// <summary>
            /// Insert in front of mail body
            /// </summary>
            EInsertStart,
            /// <summary>
            /// Insert at end of mail body
            /// </summary>
            EInsertEnd,
            /// <summary>
            /// Replace complete body
            /// </summary>
            EReplaceAll
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="miLayer">Current mail</param>
        public BodyInsertProcessor(IMailItemLayer miLayer)
        {
            // Every insert works on this layer; it is only stored, and Dispose does not release
            // it.
            _miLayer = miLayer;
        }

        /// <summary>
        /// Methode tu satisfy IItemProcessor.
        /// </summary>
        public void Dispose()
        {

        }

        /// <summary>
        /// Methode for insert a text into a mail 
        /// </summary>
        /// <param name="textToInsert">Text for insert in mail</param>
        /// <param name="eType">Insert flag</param>
        public void InsertTextToMail(string textToInsert, ETextInsertType eType = ETextInsertType.EInsertEnd)
        {
            Word.Range range = null;
            object oWordDocument = null;

            try
            {
                // Null or empty text returns before any COM object is obtained; the finally block
                // then releases two null references.
                if (string.IsNullOrEmpty(textToInsert))
                {
                    return;
                }

                // Only plain and HTML bodies have a case, so any other format falls through the
                // switch with no change.
                switch (_miLayer.BodyFormat)
                {
                    case OlBodyFormat.olFormatPlain:
                        if (eType == ETextInsertType.EReplaceAll)
                        {
                            _miLayer.Body = textToInsert;
                            break;
                        }
                        // Example: body "Hi" and text "X" give "HiX" for EInsertEnd and "XHi" for
                        // EInsertStart.
                        _miLayer.Body = (eType == ETextInsertType.EInsertEnd) ? _miLayer.Body + textToInsert : textToInsert + _miLayer.Body;
                        break;
                    case OlBodyFormat.olFormatHTML:

                        OlTools.ExecSynchronized(() =>
                        {
                            // The HTML path needs a valid inspector and a Word document behind it;
                            // without either, nothing is inserted and no error is logged.
                            using (var inspector = new OlReferenceHelper<Inspector>(_miLayer.Inspector))
                            {
                                if (inspector.ValidObj)
                                {
                                    // The document is kept in the outer variable so the finally
                                    // block can release it after the delegate has run.
                                    oWordDocument = inspector.OlObj.WordEditor;
                                    var document = oWordDocument as Word.Document;
                                    if (document != null)
                                    {
                                        range = document.Content;
                                        if (eType == ETextInsertType.EInsertEnd)
                                        {
                                            range.InsertAfter(textToInsert);
                                        }
                                        else if (eType == ETextInsertType.EInsertStart)
                                        {
                                            range.InsertBefore(textToInsert);
                                        }
                                        else if (eType == ETextInsertType.EReplaceAll)
                                        {
                                            // The whole content range is emptied first, and the
                                            // new text is then inserted into it as the only body
                                            // text.
                                            range.Delete();
                                            range.InsertAfter(textToInsert);
                                        }
                                    }
                                }
                            }
                        });

                        break;
                }
            }
            catch (System.Exception ex)
            {
                GupLogger.LogException(ex, true, false);
            }
            finally
            {
                // Both references are released even when the insert throws or the HTML path never
                // ran.
                GupCom.ReleaseComObject(range, false);
                GupCom.ReleaseComObject(oWordDocument, false);
            }
        }
    }
}
