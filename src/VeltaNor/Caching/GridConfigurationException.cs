/*
 * Configuration-error exception deriving from GridException; each constructor forwards its
 * arguments unchanged except the cause-only one.
 */
using System;

namespace IBM.VeltaNor.Caching
{
    /// <summary>
    /// Thrown if there is a configuration error in the grid.
    /// </summary>
    public class GridConfigurationException : GridException
    {
        private const long serialVersionUID = -7432054971265660744L;

        public GridConfigurationException()
        {
        }

        public GridConfigurationException(string message) : base(message)
        {
        }

        /// <summary>
        /// Passes an empty message instead of null, so Message stays empty rather than showing the
        /// runtime's default text.
        /// </summary>
        public GridConfigurationException(Exception cause) : base(string.Empty, cause)
        {
        }

        public GridConfigurationException(string message, Exception cause) : base(message, cause)
        {
        }
    }
}
