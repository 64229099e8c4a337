namespace LorvoTec
{
    //! a model the renderer draws, held by name in RenderModelManager
    public class RenderModel
    {
    }
}
