/*
 * Both handlers build a GameStateError tagged with the kind of failure and pass a Push request to
 * the GameStateStack singleton through AddCommand, instead of changing state themselves.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec;
using GreenLightProject.GameGraph;
using NodeGraphNS;

namespace GreenLightProject.GameStates
{
    /// <summary>
    /// Shared error handling: input or storage manager failures push an error state onto the state
    /// stack.
    /// </summary>
    class GameStateBase : GameState
    {
        public override void OnInputManagerError()
        {
            GameStateError newState = new GameStateError();

            newState.ErrorType = GameStateErrorType.InputManagerError;

            GameStateStackRequest req = new GameStateStackRequest();
            req.Action = GameStateAction.Push;
            req.State = newState;
            GameStateStack.GetInstance().AddCommand(req);

            // The base input-error handler still runs after the request is added.
            base.OnInputManagerError();
        }

        public override void OnStorageManagerError()
        {
            GameStateError newState = new GameStateError();

            // The only differences from the input handler are this error kind and the missing base
            // call.
            newState.ErrorType = GameStateErrorType.NoStorageError;

            GameStateStackRequest req = new GameStateStackRequest();
            req.Action = GameStateAction.Push;
            req.State = newState;
            GameStateStack.GetInstance().AddCommand(req);
        }
    }
}
