// Stand-in for RAIN's EntityRig and Entity (RAIN.Entities): a thing AI sensors can perceive, with named aspects.
using System.Collections.Generic;
using UnityEngine;
using RAIN.Entities.Aspects;

namespace RAIN.Entities
{
    public class EntityRig : MonoBehaviour
    {
        private Entity entity;

        public Entity Entity
        {
            get
            {
                if (entity == null)
                {
                    entity = new Entity(this);
                }
                return entity;
            }
        }

        // A copy gets its own entity with the same aspects, nothing shared.
        internal override void EngineCloned(Component original)
        {
            EntityRig source = original as EntityRig;
            entity = new Entity(this);
            if (source != null && source.entity != null)
            {
                entity.CopyFrom(source.entity);
            }
        }
    }

    public class Entity
    {
        private readonly EntityRig rig;
        private GameObject form;

        /// <summary>
        /// A new entity has one aspect, "player", so Aspects is never empty.
        /// </summary>
        internal Entity(EntityRig rig)
        {
            this.rig = rig;
            IsActive = true;
            Aspects = new List<RAINAspect>();
            AddAspect(new RAINAspect("player"));
        }

        public bool IsActive { get; set; }

        public List<RAINAspect> Aspects { get; private set; }

        /// <summary>
        /// The GameObject the entity stands for: the rig's parent (the rig sits on a child), or the rig's own object.
        /// </summary>
        public GameObject Form
        {
            get
            {
                if (form != null)
                {
                    return form;
                }
                if (rig == null)
                {
                    return null;
                }
                Transform parent = rig.transform.parent;
                return parent != null ? parent.gameObject : rig.gameObject;
            }
            set
            {
                form = value;
            }
        }

        public void AddAspect(RAINAspect aspect)
        {
            aspect.Entity = this;
            Aspects.Add(aspect);
        }

        /// <summary>
        /// The aspect of that name, or null.
        /// </summary>
        public RAINAspect GetAspect(string aspectName)
        {
            return Aspects.Find(a => a.AspectName == aspectName);
        }

        internal void CopyFrom(Entity other)
        {
            IsActive = other.IsActive;
            Aspects.Clear();
            foreach (RAINAspect aspect in other.Aspects)
            {
                RAINAspect copy = new RAINAspect(aspect.AspectName);
                copy.IsActive = aspect.IsActive;
                AddAspect(copy);
            }
        }
    }
}
