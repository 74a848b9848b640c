// Stand-in for XNA 3.1's GamerServices, which MonoGame lacks: the game names the namespace in its
// usings and calls nothing in it, so it is declared empty.
namespace Microsoft.Xna.Framework.GamerServices
{
}
