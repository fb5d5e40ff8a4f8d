/*
 * Declares an empty helper class with only a parameterless constructor.
 */
namespace IZScan
{
    class MyTools
    {
        public MyTools()
        {
        }

    }
}
