/*
 * Declares an empty public class with no members or behavior.
 */
using System.Windows.Forms;


public class InjecterState_t
{

}
