/*
 * Collects the outcome of an operation. It starts as successful with an empty error list. Any call
 * to AddError or AddErrors sets Success to false for good, even when AddErrors gets an empty
 * sequence.
 */
namespace Velribex.DevOps.Core.Models
{
    public class TaskResult
    {
        public TaskResult()
        {
            Success = true;
            Errors = new List<string>();
        }
        public bool Success { get; set; }
        public List<string> Errors { get; set; }


        public void AddErrors(IEnumerable<string> errors)
        {
            Success = false;
            Errors.AddRange(errors);
        }

        public void AddError(string error)
        {

            Success = false;
            Errors.Add(error);
        }
    }
}
