/*
 * Holds a resource name together with the name of the WPF element that contains it; the
 * constructor sets both, and both properties can be changed later.
 */
namespace SolteRex
{
    //===========================================================================
    /// <summary>
    /// Класс, управляющий взаимодействием элементов WPF и ресурсов.
    /// </summary>
    public class ResourceWpfElement
    {
        //- PROPERTIES --------------------------------------------------------
        string _name;
        string _container;
        //===========================================================================
        #region public string Name //
        /// <summary>
        /// Имя ресурса.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        #endregion
        #region public string Container //
        /// <summary>
        /// Имя элемента WPF всписке.
        /// </summary>
        public string Container
        {
            get { return _container; }
            set { _container = value; }
        }
        //===========================================================================
        #endregion
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ResourceWpfElement(string container, string name)
        {
            // The constructor takes the container first and then the name, the reverse of the
            // field order.
            _container = container;
            _name = name;
        }
    }
}
