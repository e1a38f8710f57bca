// Stand-in for a MongoDB server: no MongoDB can be had here, so this starts the
// MongoDB-wire-compatible CongoServer of @push.rocks/smartmongo (memory storage)
// on 127.0.0.1:27017, where MongoService connects.
import { congodb } from '@push.rocks/smartmongo';

await new congodb.CongoServer({ port: 27017, host: '127.0.0.1' }).start();
console.log('MongoDB stand-in listening on 127.0.0.1:27017');
