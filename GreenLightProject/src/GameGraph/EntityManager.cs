/*
 * Owns the live entities: spawns them from Entity.Pool, updates them each frame and returns
 * finished ones to the pool. Entities that end their trip or expire during one Update are queued
 * and removed at the start of the next, so m_Entities is not modified while being iterated.
 * Completed trips are scored and counted at removal, and expired ones are not. The draw methods
 * choose which entities reach the sink for the normal, single-state and bloom passes.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LorvoTec;

namespace GreenLightProject.GameGraph
{
    class EntityManager
    {
        List<Entity> m_Entities;
        List<Entity> m_RemoveList;
        /// <summary>
        /// Not set by the constructor; it must be assigned before SpawnEntity or Update use it.
        /// </summary>
        public ScoreCard m_Score;
        public int m_ArrivedEntities;
        
        public int Count()
        {
            return m_Entities.Count;
        }

        public EntityManager()
        {
            m_Entities = new List<Entity>(64);
            m_RemoveList = new List<Entity>(4);
            m_ArrivedEntities = 0;
        }

        /// <summary>
        /// Init resets the type to 0, so SetType must follow it for the type's max speed to apply.
        /// </summary>
        public Entity SpawnEntity(int myGroup, GameNode TermNode, int Type, GameNodeLink Link, int Variant)
        {
            Entity E = Entity.Pool.Allocate();
            E.Init(TermNode, myGroup, Link);
            E.SetType(Type);
            E.SetVariation(Variant);
            m_Entities.Add(E);
            m_Score.AddCar();
            return E;
        }

        public void Update(float fDeltaTime)
        {
            // These entities finished during the previous Update.
            foreach (Entity E in m_RemoveList)
            {
                if (E.State() == EntityMoveState.EndOfTrip)
                {
                    m_Score.ScoreEntity(E);
                    ++m_ArrivedEntities;
                }

                m_Entities.Remove(E);
                E.Shutdown();
                Entity.Pool.Release(E);
            }
            m_RemoveList.Clear();

            foreach (Entity E in m_Entities)
            {
                EntityMoveState rEntityState = E.Update(fDeltaTime);
                if (rEntityState == EntityMoveState.EndOfTrip
                    || rEntityState == EntityMoveState.Expired)
                {
                    m_RemoveList.Add(E);
                }
            }
        }

        public void Draw(EntityDraw sink)
        {
            foreach (Entity E in m_Entities)
            {
                E.Draw(sink, 1.0f);
            }
        }

        public void DrawOnly(EntityDraw sink, EntityMoveState state)
        {
            foreach (Entity E in m_Entities)
            {
                if (E.State() != state) continue;
                E.Draw(sink, 1.0f);
            }
        }

        /// <summary>
        /// Type 1 entities are drawn at a multiplier of 1.0, other entities only while expiring,
        /// plus spawn tags for non-type-1 entities still in their blip period.
        /// </summary>
        public void DrawBloom(EntityDraw sink)
        {
            foreach (Entity E in m_Entities)
            {
                if (E.Type() == 1)
                {
                    float Bright = 1;
                    E.Draw(sink, 0.85f + Bright * 0.15f);
                }
                else
                {
                    if (E.State() == EntityMoveState.Expire)
                    {
                        E.Draw(sink, 1.0f);
                    }
                }

                if (E.EntityLifeNonBlip() < Entity.BlipTime && E.Type() != 1)
                {
                    E.DrawBlip(sink);
                }
            }
        }

        public void Shutdown()
        {
            // Shuts down each entity before releasing it, so no link or node still lists a pooled
            // instance.
            foreach (Entity E in m_Entities)
            {
                E.Shutdown();
                Entity.Pool.Release(E);
            }
        }
    }
}
