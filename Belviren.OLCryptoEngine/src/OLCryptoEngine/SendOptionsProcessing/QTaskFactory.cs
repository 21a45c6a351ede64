/*
 * Extension methods that turn merged send options into a GPG queue task that encrypts, signs or
 * does both to a stream, and can also run that task. GetQTask checks that the needed keys exist
 * and takes the sender fingerprint as the originator. It builds a file task when a file name is
 * given and a plain data task otherwise, copying the encrypt, sign, trust and armor settings onto
 * it. The ExecQTask overloads build the task through GetQTask, run it and dispose it; the
 * byte-array overloads only wrap the array in a MemoryStream and forward.
 */
using System;
using System.IO;
using Belviren.GPG;
using Belviren.GpgQueue;

namespace Belviren.OLCryptoEngine.SendOptionsProcessing
{
    public static class QTaskFactory
    {
        public static bool ExecQTask(this SendOptions sendOptions, out object qTaskResult, Stream data, bool asciiArmor, string fileName = null, int attCounter = -1)
        {
            // Typed dynamic because GetQTask returns object; ExecuteTask and Result are bound at
            // runtime, and the using block disposes the task after Result is read.
            dynamic qTask = GetQTask(sendOptions, data, asciiArmor, fileName, attCounter);

            using (qTask)
            {
                bool success = qTask.ExecuteTask();
                qTaskResult = qTask.Result;
                return success;
            }
        }

        public static bool ExecQTask(this SendOptions sendOptions, out object qTaskResult, byte[] data, bool asciiArmor, string fileName = null, int attCounter = -1)
        {
            return ExecQTask(sendOptions, out qTaskResult, new MemoryStream(data), asciiArmor, fileName, attCounter);
        }

        public static object ExecQTask(this SendOptions sendOptions, Stream data, bool asciiArmor, string fileName = null, int attCounter = -1)
        {
            // The success flag is discarded, and only a null result raises an exception.
            ExecQTask(sendOptions, out object qTaskResult, data, asciiArmor, fileName, attCounter);
            if (qTaskResult == null)
            {
                throw new Exception("The task returned no result.");
            }
            return qTaskResult;
        }

        public static object ExecQTask(this SendOptions sendOptions, byte[] data, bool asciiArmor, string fileName = null, int attCounter = -1)
        {
            return ExecQTask(sendOptions, new MemoryStream(data), asciiArmor, fileName, attCounter);
        }

        public static object GetQTask(this SendOptions sendOptions, Stream data, bool asciiArmor, string fileName = null, int attCounter = -1)
        {
            if (sendOptions.IsEncrypt)
            {
                // Encryption passes with either recipient keys or a sender primary key, so a null
                // or empty key list is accepted when a sender key exists.
                if ((sendOptions.EncryptionKeys == null || sendOptions.EncryptionKeys.Count == 0) && (sendOptions.SendFromPrimaryKey == null))
                {
                    throw new ArgumentException("No recipients and no sender key or primary key available for encryption");
                }
            }

            if (sendOptions.IsSign && (sendOptions.SendFromPrimaryKey == null))
            {
                throw new ArgumentException("No sender key available for signing.");
            }

            // An empty originator is reachable only when not signing, since signing without a
            // sender key was rejected above.
            var originator = sendOptions.SendFromPrimaryKey == null ? string.Empty : sendOptions.SendFromPrimaryKey.Fingerprint;

            // Any non-empty fileName selects file mode; directory parts are stripped before the
            // name used for sending is derived from the bare name, the armor flag and the
            // attachment counter.
            var isFileMode = !string.IsNullOrEmpty(fileName);
            if (isFileMode)
            {
                fileName = Path.GetFileName(fileName);
                var fileNameSend = sendOptions.GetFileNameForSending(fileName, asciiArmor, attCounter);

                var qTask = new QTaskEncryptSignFile(sendOptions.EncryptionKeys, originator, data, fileName, fileNameSend);
                qTask.SetEncryptSignCommand(sendOptions.IsEncrypt, sendOptions.IsSign, isFileMode);
                qTask.AlwaysTrusKeys = sendOptions.TrustAllKeys;
                qTask.AsciiArmor = asciiArmor;
                qTask.Originator = originator;
                return qTask;
            }

            var qTask1 = new QTaskEncryptSign(sendOptions.EncryptionKeys, data);

            qTask1.SetEncryptSignCommand(sendOptions.IsEncrypt, sendOptions.IsSign, isFileMode);
            qTask1.AlwaysTrusKeys = sendOptions.TrustAllKeys;
            qTask1.AsciiArmor = asciiArmor;
            qTask1.Originator = originator;
            return qTask1;
        }

        public static object GetQTask(this SendOptions sendOptions, byte[] data, bool asciiArmor, string fileName = null, int attCounter = -1)
        {
            return GetQTask(sendOptions, new MemoryStream(data), asciiArmor, fileName, attCounter);
        }
    }
}
