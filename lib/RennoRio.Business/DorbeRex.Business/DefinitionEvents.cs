using System;
using RennoRio.Business;

namespace DorbeRex.Business
{
    /// <summary>
    /// A definition was made active.
    /// </summary>
    public class DefinitionActivatedArgs : EventArgs
    {
        public ReadDescription Definition { get; private set; }
        public DefinitionActivatedArgs(ReadDescription definition) { Definition = definition; }
    }

    /// <summary>
    /// A definition was made inactive.
    /// </summary>
    public class DefinitionInactivatedArgs : EventArgs
    {
        public ReadDescription Definition { get; private set; }
        public DefinitionInactivatedArgs(ReadDescription definition) { Definition = definition; }
    }

    /// <summary>
    /// An active definition was changed and saved.
    /// </summary>
    public class DefinitionModifiedArgs : EventArgs
    {
        public ReadDescription Definition { get; private set; }
        public DefinitionModifiedArgs(ReadDescription definition) { Definition = definition; }
    }

    /// <summary>
    /// A new definition was saved.
    /// </summary>
    public class DefinitionCreatedArgs : EventArgs
    {
        public ReadDescription Definition { get; private set; }
        public DefinitionCreatedArgs(ReadDescription definition) { Definition = definition; }
    }
}
