/*
 * Extends the status evaluation input with the names of a data file and of its separate signature
 * file.
 */
namespace Belviren.GPG;

public class StatusEvaluatorDetachedFileOperationModel : StatusEvaluatorModel
{
    public StatusEvaluatorDetachedFileOperationModel()
    {
    }

    public string FileName { get; set; }
    public string FileNameSignature { get; set; }
}
