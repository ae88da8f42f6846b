namespace TALNETRO
{
    /// <summary>
    /// First element of every backend answer, e.g. {"code":0}.
    /// </summary>
    public class CodeSection
    {
        public int code;
    }
}
