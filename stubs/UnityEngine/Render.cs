// Stand-in for Unity 3's cameras, renderers, meshes, materials, textures, line renderers, particle
// emitters and audio: they keep their values and draw or play nothing; cameras do the projection math.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public class Camera : Behaviour {
        public float fieldOfView = 60, orthographicSize = 100;
        public bool orthographic;
        public Rect pixelRect = new Rect(0, 0, Screen.width, Screen.height);
        public float pixelWidth { get { return pixelRect.width; } }
        public float pixelHeight { get { return pixelRect.height; } }

        public static Camera main {
            get {
                foreach (GameObject go in StandIn.objects)
                    if (go.tag == "MainCamera" && go.activeInHierarchy && go.GetComponent<Camera>() != null) return go.GetComponent<Camera>();
                return null;
            }
        }
        /// <summary>
        /// This stub draws nothing, unlike Unity, which renders the camera's view on demand.
        /// </summary>
        public void Render() { }

        // a screen point as a direction in the camera's frame (perspective) or an offset (orthographic)
        Vector3 Local(Vector3 p) {
            float nx = (p.x - pixelRect.x) / pixelRect.width * 2 - 1, ny = (p.y - pixelRect.y) / pixelRect.height * 2 - 1;
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(nx * h * pixelRect.width / pixelRect.height, ny * h, orthographic ? 0 : 1);
        }
        public Ray ScreenPointToRay(Vector3 position) {
            Vector3 l = Local(position);
            if (orthographic) return new Ray(transform.position + transform.rotation * l, transform.forward);
            return new Ray(transform.position, transform.rotation * l);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position) {
            Vector3 l = Local(position);
            if (!orthographic) l = l * position.z;
            l.z = position.z;
            return transform.position + transform.rotation * l;
        }
        public Vector3 WorldToScreenPoint(Vector3 position) {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2) * l.z;
            float aspect = pixelRect.width / pixelRect.height;
            return new Vector3(pixelRect.x + (l.x / (h * aspect) + 1) / 2 * pixelRect.width, pixelRect.y + (l.y / h + 1) / 2 * pixelRect.height, l.z);
        }
    }

    public class Material : Object {
        public Color color = new Color(1, 1, 1);
        public Material() { }
        public Material(Material source) { color = source.color; name = source.name; }
    }

    public class Mesh : Object {
        public Bounds bounds;
    }

    public class MeshFilter : Component {
        public Mesh mesh;
    }

    public class Renderer : Component {
        public bool enabled = true;
        public Material[] materials = new Material[] { new Material() };
        /// <summary>
        /// The mesh bounds are only shifted by the position, so rotation and scale are ignored,
        /// unlike Unity's world-space renderer bounds.
        /// </summary>
        public Bounds bounds {
            get {
                MeshFilter f = GetComponent<MeshFilter>();
                Bounds b = f != null && f.mesh != null ? f.mesh.bounds : new Bounds();
                b.center += transform.position;
                return b;
            }
        }
    }

    public class LineRenderer : Renderer {
        public Vector3[] positions = new Vector3[2];
        public void SetPosition(int index, Vector3 position) { positions[index] = position; }
    }

    public struct Particle {
        public Vector3 position;
    }

    public class ParticleEmitter : Component {
        public int minEmission = 50, maxEmission = 50;
        public Particle[] particles = new Particle[0];
        public void Emit() {
            List<Particle> all = new List<Particle>(particles);
            int count = Random.Range(minEmission, maxEmission + 1);
            for (int i = 0; i < count; i++) all.Add(new Particle { position = transform.position });
            particles = all.ToArray();
        }
    }

    public class AudioSource : Behaviour {
        /// <summary>
        /// This stub plays nothing, unlike Unity, which starts the clip.
        /// </summary>
        public void Play() { }
    }

    public class Texture : Object {
        public int width, height;
    }

    public class Texture2D : Texture {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
}
