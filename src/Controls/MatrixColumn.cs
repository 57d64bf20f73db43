namespace Zaltetec.Monitoring.View.Controls
{
    /// <summary>
    /// DataMatrix的列
    /// </summary>
    public class MatrixColumn
    {
    }
}
